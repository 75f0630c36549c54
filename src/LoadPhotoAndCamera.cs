/*
 * Lets the user pick an image from the photo library or take one with the camera, then uses it as
 * the background. The second character of UserDataHelper.Permissions must be "1" for this to be
 * allowed; otherwise the user is offered GlobalClass.UpdateUrl. Images whose aspect ratio differs
 * from the screen's are passed to CutController for cropping instead.
 */
using UnityEngine;

public class LoadPhotoAndCamera : MonoBehaviour {

    /// <summary>
    /// 打开图库
    /// </summary>
    /// <param name="btn"></param>
    public void OpenPhotos_Click(GameObject btn) {
        // Precondition: Permissions has at least two characters, and its character at index 1
        // controls access to this feature.
        if (UserDataHelper.Permissions.Substring(1, 1) == "1") {
            // The callback receives the selected texture, or null when picking failed. btn is
            // passed on to the viewer along with it.
            ImageViewer.GetImageForPhoto((UnityEngine.Texture2D Tex) => {
                if (Tex != null) {
                    Tex.filterMode = FilterMode.Bilinear;
                    var _width = Tex.width;
                    var _height = Tex.height;

                    //图片比例与屏幕比例不一致时进行裁剪
                    if (Mathf.Abs((float)_width / (float)_height - (float)Screen.width / (float)Screen.height) > 0.1f) {
                        CutController.Init.SetProduct(Tex);
                    }
                    else {
                        // "Self" marks the background as a user image rather than a scene from the
                        // database.
                        MainController.SceneId = "Self";
                        MainController.Init.SetBackGround(Tex);
                        Resources.UnloadUnusedAssets();
                    }
                }
                else {
                    UguiMessageBox.Show("提示", "操作失败");
                }
            }, btn);
        }
        else {
            // The Ok button opens the update URL. Cancel just closes the box.
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？",
                UguiMessageButtonStyle.OkAndCanel,
                (UguiMessageButton Ubtn) => {
                    if (Ubtn == UguiMessageButton.Ok) {
                        Application.OpenURL(GlobalClass.UpdateUrl);
                    }
                });
        }
    }

    /// <summary>
    /// 打开相机
    /// </summary>
    public void OpenCamera_Click() {
        // Same permission check and image handling as OpenPhotos_Click, but the image comes from
        // the camera and no button is passed on.
        if (UserDataHelper.Permissions.Substring(1, 1) == "1") {
            ImageViewer.GetImageForCamera((UnityEngine.Texture2D Tex) => {
                if (Tex != null) {
                    Tex.filterMode = FilterMode.Bilinear;
                    var _width = Tex.width;
                    var _height = Tex.height;

                    //图片比例与屏幕比例不一致时进行裁剪
                    if (Mathf.Abs((float)_width / (float)_height - (float)Screen.width / (float)Screen.height) > 0.1f) {
                        CutController.Init.SetProduct(Tex);
                    }
                    else {
                        MainController.SceneId = "Self";
                        MainController.Init.SetBackGround(Tex);
                        Resources.UnloadUnusedAssets();
                    }
                }
                else {
                    UguiMessageBox.Show("提示", "操作失败");
                }
            });
        }
        else {
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？",
                UguiMessageButtonStyle.OkAndCanel,
                (UguiMessageButton Ubtn) => {
                    if (Ubtn == UguiMessageButton.Ok) {
                        Application.OpenURL(GlobalClass.UpdateUrl);
                    }
                });
        }
    }
}
