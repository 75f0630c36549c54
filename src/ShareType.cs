/// <summary>
/// Three integer-coded share kinds: image, VR and product, 0 through 2.
/// </summary>
public enum ShareType
{
    Image = 0,
    VR = 1,
    Product = 2,
}
