using cn.sharesdk.unity3d;
using UnityEngine;

/// <summary>
/// 常驻的分享SDK对象
/// </summary>
public class ShareSDKGameObject : MonoBehaviour
{
    public static ShareSDK shareSdk;

    void Awake()
    {
        if (shareSdk)
        {
            Destroy(gameObject);
            return;
        }
        shareSdk = GetComponent<ShareSDK>();
        DontDestroyOnLoad(gameObject);
    }
}
