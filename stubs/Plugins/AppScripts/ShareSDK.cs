// Stand-in for the ShareSDK plug-in (plain): there is no share client, so every share reports failure on the next frame.
// Built into Assembly-CSharp (linked from Assembly-CSharp.csproj), as its handler takes the app's own ResponseState.
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat, WeChatMoments }
    public enum ContentType { Image, Webpage }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);
        public EventHandler shareHandler;
        int lastReqID;

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            var id = ++lastReqID;
            EngineHost.Post(() => { if (this != null) shareHandler?.Invoke(id, ResponseState.Fail, platform, new Hashtable { ["error"] = "no share client" }); });
            return id;
        }
    }

    public class ShareContent
    {
        public void SetTitle(string title) { }
        public void SetImagePath(string path) { }
        public void SetUrl(string url) { }
        public void SetShareType(ContentType type) { }
    }
}
