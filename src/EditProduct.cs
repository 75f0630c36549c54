/*
 * Lets the user load a product image, refine it in crop, background-clearing and lighting
 * sub-panels, and then upload it. Show instantiates the editor prefab and stores a completion
 * callback. Each sub-panel receives the current sprite texture and returns either a new texture or
 * a byte array through a delegate. Bytes holds the light editor's output and is cleared whenever
 * the image itself changes, so an upload sends either that data or a PNG of the displayed image. A
 * successful upload writes the returned files and a new entry into the local products index, runs
 * the callback and destroys the editor.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

public class EditProduct : MonoBehaviour {
    [Header("初始面板图片对象")]
    public Image Image;
    public GameObject CutAreaBtn;
    public GameObject ClearBGBtn;
    public GameObject LightEidtBtn;
    public GameObject UploadBtn;
    public Text ImageSizeText;

    [Header("选取抠图面板")]
    public GameObject CutAreaMaskPanel;
    public CutAreaMask CutMask;

    [Header("绿幕抠图面板")]
    public GameObject ClearPanel;
    public CutImageMask ClearMask;

    [Header("光源编辑面板")]
    public GameObject LightEditPanel;
    public LightMainController LightMain;
    
    /// <summary>
    /// Output of the light editor. Null means Upload falls back to a PNG of the displayed image.
    /// </summary>
    private byte[] Bytes;

    public static void Show(UnityEngine.Events.UnityAction _callback)
    {
        GameObject Obj = Instantiate(Resources.Load("ProductEdit"))as GameObject;        
        // The EditProduct component sits on the prefab child named "Canvas", so the callback is
        // set there rather than on the instantiated root.
        Obj.transform.Find("Canvas").GetComponent<EditProduct>().CallBack  =_callback;
    }

    UnityEngine.Events.UnityAction CallBack;
    void Awake()
    {
        // Action buttons stay hidden until SetImage receives a first texture, because every action
        // reads Image.sprite.
        CutAreaBtn.SetActive(false);
        ClearBGBtn.SetActive(false);
        LightEidtBtn.SetActive(false);
        UploadBtn.SetActive(false);
    }
   
    public void SetImage(Texture2D Tex)
    {
        CutAreaBtn.SetActive(true);
        ClearBGBtn.SetActive(true);
        LightEidtBtn.SetActive(true);
        UploadBtn.SetActive(true);

        Image.gameObject.SetActive(true);
        Image.sprite = ImageTool.CreatSprite(Tex);
        ImageSizeText.text = "尺寸："+Tex.width+"x"+Tex.height;
    }

    public void PhotoLoadTexture(GameObject Btn)
    {
        ImageViewer.GetImageForPhoto(delegate(Texture2D Tex){
            SetImage(Tex);
        }, Btn);
    }

    //打开抠图窗口
    public void OpenCutAreaMask()
    {
        CutAreaMaskPanel.SetActive(true);
        // The crop panel works on the displayed texture. Its result replaces the image and clears
        // Bytes, since data built for the old image no longer matches it.
        CutMask.SetOriginalImage(Image.sprite.texture, delegate(Texture2D Tex)
        {
           Bytes = null;
           CutAreaMaskPanel.SetActive(false);
           SetImage(Tex);
        });
    }

    //打开背景清理窗口
    public void OpenClearMask()
    {
        ClearPanel.SetActive(true);
        // Same replace-and-clear flow as the crop panel, using the background-clearing mask.
        ClearMask.SetOriginalImage(Image.sprite.texture, delegate(Texture2D Tex)
        {
            Bytes = null;
            ClearPanel.SetActive(false);
            SetImage(Tex);
        });
    }

    //打开光源编辑窗口
    public void OpenLightEdit()
    {
        // Cleared up front, so until the light editor reports back an upload sends the PNG rather
        // than older light data.
        Bytes = null;
        ImageSizeText.text = "尺寸：" + Image.sprite.texture.width + "x" + Image.sprite.texture.height;
        LightEditPanel.SetActive(true);
        LightMain.Show(Image.sprite.texture, delegate(byte[] bytes)
        {
            LightEditPanel.SetActive(false);
            Bytes = bytes;
            ImageSizeText.text = "[光源文件已创建]     尺寸：" + Image.sprite.texture.width + "x" + Image.sprite.texture.height;
        });
    }

    public void Upload()
    {
        StartCoroutine(IUpload());
    }

    IEnumerator IUpload()
    {
        UguiWaitingBox.Show("处理中...");
        // Waiting one frame lets the waiting box appear before the encoding and resizing below,
        // which run on the main thread in this same step.
        yield return null;
        // With light data the upload is labelled "bluecs"; otherwise the displayed texture is
        // encoded as PNG. The label is passed as the form's file name.
        string FileExtension = "bluecs";
        byte[] FileBytes = Bytes;
        if (FileBytes == null)
        {
            FileExtension = "png";
            FileBytes = Image.sprite.texture.EncodeToPNG();
        }

        // The thumbnail is requested from ImageTool at 300 by 300 and is always sent as PNG,
        // whichever main file type is chosen.
        byte[] MinImage = ImageTool.ZoomTextureByTexture(Image.sprite.texture, 300, 300).EncodeToPNG();

        String dirPath = GlobalClass.GetUserProduct_Path();
        // Stays empty when the index file or its version attribute is missing, and is sent to the
        // server as is.
        String LocalVersion = String.Empty;
        if (File.Exists(dirPath + "/products_content.xml"))
        {
            XmlDocument xd = new XmlDocument();
            xd.Load(dirPath + "/products_content.xml");
            XmlNode rootnote = xd.SelectSingleNode("note");
            if (rootnote.Attributes["version"] != null)
                LocalVersion = rootnote.Attributes["version"].Value; //本地的版本号   

        }
        // Built from pixel dimensions with a fixed suffix, e.g. 800 by 600 gives "800X600mm". The
        // same string is stored in the new index entry.
        string size = Image.sprite.texture.width + "X" + Image.sprite.texture.height + "mm";

        WWWForm Message = new WWWForm();
        Message.AddField("a", "saveuserproduct");
        Message.AddField("version", LocalVersion);
        Message.AddBinaryData("file", FileBytes, FileExtension);
        Message.AddBinaryData("minthumb", MinImage);
        Message.AddField("size", size);
        Message.AddField("name", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, Message);
        
        UguiWaitingBox.Show("文件上传中...", NetworkObject, delegate (WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                Debug.Log(WWWResult.text);
                // The reply is split on '*'. Field 0 is the status. For "-1", field 1 is the
                // message. For "1", fields 1 to 5 are the id, title, main file name, thumbnail
                // name and new index version.
                string[] ResultData = WWWResult.text.Split('*');
                switch (ResultData[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", ResultData[1]);
                        break;

                    case "1":
                        UguiNoticeBox.Show("上传成功");

                        //以下代码主要是为了能再转页面的时候及时更新最新的产品

                        //保存图片
                        if (!IsInsideFolder(dirPath, ResultData[3]) || !IsInsideFolder(dirPath, ResultData[4]))
                        {
                            // If either name resolves outside the products folder, handling stops
                            // here, after the success notice, with nothing written locally.
                            UguiMessageBox.Show("提示", "文件名无效");
                            break;
                        }
                        // Saves the uploaded bytes and thumbnail under the names the server
                        // returned; File.WriteAllBytes overwrites existing files of those names.
                        File.WriteAllBytes(dirPath + "/" + ResultData[3], FileBytes);
                        File.WriteAllBytes(dirPath + "/" + ResultData[4], MinImage);

                        Resources.UnloadUnusedAssets();

                        // A missing index is created with only the root and the new version, so
                        // the load below always finds a "note" root.
                        if (!File.Exists(dirPath + "/products_content.xml")) {
                            String XmlContent = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"
                                                + "<note version='" + ResultData[5] + "'></note>";
                            File.WriteAllText(dirPath + "/products_content.xml", XmlContent);
                        }

                        XmlDocument xd = new XmlDocument();
                        xd.Load(dirPath + "/products_content.xml");
                        XmlNode rootnote = xd.SelectSingleNode("note");
                        // Updates the version attribute in place, or adds it when an existing
                        // index lacks one.
                        if (rootnote.Attributes["version"] != null)
                            rootnote.Attributes["version"].Value = ResultData[5];
                        else
                        {
                            XmlElement rootElement = (XmlElement)rootnote;
                            rootElement.SetAttribute("version", ResultData[5]);
                        }

                        //增加Xml的节点
                        XmlElement element = xd.CreateElement("xml");
                        // src holds the thumbnail name and file holds the main file name. Fields
                        // with no data are stored as empty strings.
                        element.SetAttribute("src", ResultData[4]);
                        element.SetAttribute("file", ResultData[3]);
                        element.SetAttribute("bigthumb", string.Empty);
                        element.SetAttribute("price", string.Empty);
                        element.SetAttribute("content", string.Empty);
                        element.SetAttribute("parentid", GlobalClass.UserProductPid);
                        element.SetAttribute("cid", ResultData[1]);
                        element.SetAttribute("title", ResultData[2]);
                        element.SetAttribute("ptitle", "自定义产品");
                        element.SetAttribute("size", size);
                        rootnote.AppendChild(element);
                        xd.Save(dirPath + "/products_content.xml");

                        // Runs after the save, so the next read of the library sees the new entry.
                        GlobalClass.ResetProductContent(); //将记录的产品库地址清空，重新读取最新的

                        // The callback runs before Quit destroys the editor. It is null when the
                        // editor was not opened through Show.
                        if (CallBack != null)
                            CallBack();
                        Quit();

                        break;
                }
            }
            else
            {
                // Reached on any transport error. Status values other than "-1" and "1" match no
                // case and leave the editor open.
                UguiMessageBox.Show("提示", "服务器连接错误");
            }
        });
    }

    public void Quit()
    {
        // Destroys the prefab instance root (the Canvas's parent) along with all sub-panels.
        Destroy(transform.parent.gameObject);
    }

    private static bool IsInsideFolder(string dirPath, string fileName)
    {
        // Compares fully resolved paths, so a name like "../x.png" that leaves dirPath fails. The
        // trailing separator stops a sibling folder such as "dir2" from matching "dir". The length
        // test rejects an empty name, which resolves to the folder itself.
        string basePath = Path.GetFullPath(dirPath + "/");
        string fullPath = Path.GetFullPath(dirPath + "/" + fileName);
        return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }
}
