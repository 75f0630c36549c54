/*
 * Share window in three variants, each built by a CreatShare overload from its own prefab: a
 * screenshot image, a custom room (VR) link with a QR code, or a lamp (product) link. The overload
 * sets the private fields right after instantiation. Awake runs before that and only hooks the
 * ShareSDK result handler, while Start runs after it and uses SceneNumber to build the title.
 * Share_Click builds the content for the variant and sends it to the chat platform chosen by the
 * button name.
 */
using System;
using System.Collections;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShareController : MonoBehaviour
{
    public RectTransform Windows;
    private ShareType _ShareType;

    private string ShareImagePath;
    private string SceneNumber;
    public ShareSDK ssdk;
    public RawImage QRImage;
    public InputField URLInput;
    public InputField TitleInputField;
    private string Url = string.Empty;
    private string Style = string.Empty;
    private string Type = string.Empty;

    void Awake()
    {
        // Uses the global ShareSDK object when one exists and routes share results to this window;
        // otherwise ssdk keeps its inspector value.
        if (ShareSDKGameObject.shareSdk)
        {
            ssdk = ShareSDKGameObject.shareSdk;
            ssdk.shareHandler = ShareResultHandler;
        }
    }

    void Start()
    {
        // Tags[0] is the style and Tags[1] the type. SceneNumber is set only by the VR overload.
        string[] Tags=DataHelper.GetSceneStyleAndType(SceneNumber);
        Style = Tags[0];
        Type = Tags[1];
        // Only prefabs that have a title field get the editable title.
        if (TitleInputField != null)
            TitleInputField.text = GetTitle();

        StartCoroutine(IStart());
    }

    /// <summary>
    /// 页面加载动画
    /// </summary>
    private IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f);
    }

    /// <summary>
    /// 设置UI信息
    /// </summary>
    public void SetUI()
    {
        // Called only by the VR overload. An empty Url leaves the QR image and the URL field
        // unset.
        if (Url != string.Empty)
        {
            QRImage.texture = QRTool.CreatQRTextureForString(Url, false);
            URLInput.text = Url;
        }
    }

    public void Close()
    {
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    private string GetTitle()
    {
        string temp = string.Empty;
        switch (_ShareType)
        {
            case ShareType.Image:
                temp = "我在" + UserDataHelper.Brand_Name + "配灯宝自定义了一款样板间，快来看看吧。";
                break;
            case ShareType.VR:
                // The brand, style and type phrases are each added only when non-empty, so missing
                // tags drop their part of the sentence.
                temp = "我在";
                if (UserDataHelper.Brand_Name != string.Empty)
                    temp += UserDataHelper.Brand_Name;
                temp += "配灯宝自定义了一款";
                if (Style != string.Empty)
                    temp = temp + Style + "风格的";
                if (Type != string.Empty)
                    temp += Type;
                temp += "样板间，快来看看吧。";
                break;
            case ShareType.Product:
                temp = "我在" + UserDataHelper.Brand_Name + "配灯宝找到了一款灯，快来看看吧。";
                break;
        }
        return temp;
    }

    #region 分享屏幕图片

    public void Share_Click(Button Btn)
    {
        ShareContent temp = new ShareContent();
        switch (_ShareType)
        {
            case ShareType.VR:
                // The VR title is read from the editable field, so user edits are shared; the
                // other variants regenerate the title.
                temp.SetTitle(TitleInputField.text);
                temp.SetImagePath(ShareImagePath);
                temp.SetUrl(Url);
                temp.SetShareType(ContentType.Webpage);
                break;
            case ShareType.Image:
                temp.SetTitle(GetTitle());
                temp.SetImagePath(ShareImagePath);
                // Image shares carry no URL.
                temp.SetShareType(ContentType.Image);
                break;
            case ShareType.Product:
                temp.SetTitle(GetTitle());
                temp.SetImagePath(ShareImagePath);
                temp.SetUrl(Url);
                temp.SetShareType(ContentType.Webpage);
                break;
        }
        // Button names other than these two share nothing.
        switch (Btn.name)
        {
            case "WeChatSession":
                ssdk.ShareContent(PlatformType.WeChat, temp);
                break;
            case "WeChatTimeline":
                ssdk.ShareContent(PlatformType.WeChatMoments, temp);
                break;
        }
    }

    private void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        // Only success and failure are reported; other response states show nothing.
        if (state == ResponseState.Success)
        {
            UguiMessageBox.Show("提示", "分享成功");
        }
        else if (state == ResponseState.Fail)
        {
            UguiMessageBox.Show("提示", "分享失败,请重试");
        }
    }

    public static void CreatShare(string path)
    {
        GameObject shareCanvas = Instantiate(Resources.Load("ShareCanvas")) as GameObject;
        shareCanvas.name = "ShareCanvas";
        // Fields are set after Instantiate, so for an active prefab Awake has already run and
        // Start has not.
        shareCanvas.GetComponent<ShareController>().ShareImagePath = path;
        shareCanvas.GetComponent<ShareController>()._ShareType=ShareType.Image;
    }

    public static void CreatShare(string Url, string ImagePath,string SceneNumber)
    {
        GameObject shareCanvas = Instantiate(Resources.Load("DIYShareCanvas")) as GameObject;
        shareCanvas.name="ShareCanvas";
        shareCanvas.GetComponent<ShareController>()._ShareType = ShareType.VR;
        shareCanvas.GetComponent<ShareController>().ShareImagePath = ImagePath;
        shareCanvas.GetComponent<ShareController>().Url = Url;
        shareCanvas.GetComponent<ShareController>().SceneNumber=SceneNumber;
        // SetUI runs right after Url is set, so the QR code and URL are filled in before the
        // window first draws.
        shareCanvas.GetComponent<ShareController>().SetUI();
    }

    public static void CreatShare(string Url, string ImagePath)
    {
        GameObject shareCanvas = Instantiate(Resources.Load("ShareProductCanvas")) as GameObject;
        shareCanvas.name = "ShareProductCanvas";
        shareCanvas.GetComponent<ShareController>()._ShareType = ShareType.Product;
        shareCanvas.GetComponent<ShareController>().ShareImagePath = ImagePath;
        shareCanvas.GetComponent<ShareController>().Url = Url;
    }
    #endregion

    #region 二维码

    public void SaveQRImage()
    {
        // The id is the last '/' segment of Url; for example, ".../room/123" gives "123", and a
        // trailing slash gives an empty id.
        string[] urlParts = Url.Split(new char[] { '/' });
        string Id = urlParts[urlParts.Length-1];
        // Regenerates the QR texture and opens an image view. Saving happens only in its callback.
        CreateImageView.Creat(QRTool.CreatQRTextureForString(Url, false), UserDataHelper.Brand_Name + "--VR分享" + Id, (Texture2D texture) =>
        {
            // Encodes the texture as a full-quality JPG and saves it under the id.
            byte[] bytes = texture.EncodeToJPG(100);
            if (ImageViewer.SaveImage(bytes, Id))
            {
                UguiNoticeBox.Show("二维码保存成功");
            }
            else
            {
                UguiMessageBox.Show("提示", "二维码保存失败");
            }
        });
    }
    #endregion
}
