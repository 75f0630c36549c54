/// <summary>
/// Two orientation values: Horizontal is 0 and Vertical is 1.
/// </summary>
public enum Direction
{
    Horizontal = 0,
    Vertical = 1,
}
