/// <summary>
/// Selects which buttons a message box shows: Ok and Canel, or Ok alone.
/// </summary>
public enum UguiMessageButtonStyle
{
    OkAndCanel = 0,
    Ok = 1,
}
