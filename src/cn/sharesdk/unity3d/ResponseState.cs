/*
 * Defines response stages from Begin to BeginUPLoad and two callbacks that receive token strings.
 */
namespace cn.sharesdk.unity3d
{
    public enum ResponseState
    {
        Begin = 0,
        Success = 1,
        Fail = 2,
        Cancel = 3,
        BeginUPLoad = 4,
    }

    public delegate void sendWXRefreshToken(string token);

    public delegate void sendWXRequestToken(string uid, string token);
}
