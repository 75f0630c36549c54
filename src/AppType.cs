/// <summary>
/// Three named integer values, 0 through 2, distinguishing app kinds.
/// </summary>
public enum AppType
{
    PUBLIC = 0,
    VIP = 1,
    YZSC = 2,
}
