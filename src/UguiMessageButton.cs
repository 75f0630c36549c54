/// <summary>
/// Names the pressed message-box button: Ok is 0, Canel is 1.
/// </summary>
public enum UguiMessageButton
{
    Ok = 0,
    Canel = 1,
}
