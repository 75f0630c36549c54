/*
 * Bridges to a native image picker, both for saving images to the photo album and for picking one
 * from the album or camera. Each pick creates a GameObject named "ImageView" that holds an
 * ImageViewer. The picker reports back as a JSON string to OpenImagePickerCallBack, named by
 * method name, and the object then loads the chosen file, passes the texture to the stored
 * callback and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.Events;

public class ImageViewer : MonoBehaviour
{
	private UnityAction<Texture2D> CallBack;
	/// <summary>
	/// 保存图片到相册
	/// </summary>
	/// <param name="Bytes">Bytes.</param>
	/// <param name="ImageName">保存名字.</param>
	public static bool SaveImage (byte[] Bytes, string ImageName)
	{
		try {
			ImagePicker IP = new ImagePicker ();
			// The picker saves from a path, so the bytes are first written to a fixed file, which
			// is deleted only after a successful save.
			string _filePath = GlobalClass.persistentDataPath + "/SaveImage.jpg";
			File.WriteAllBytes (_filePath, Bytes);
			if (IP.SaveImage (_filePath, ImageName)) {
				File.Delete (_filePath);
				UguiNoticeBox.Show ("图片已经保存到相册中");
				return true;
			} else {
				return false;
			}
		} catch {
			return false;
		}
	}
	/// <summary>
	/// 保存图片到相册
	/// </summary>
	/// <param name="ImagePath">图片路径.</param>
	/// <param name="ImageName">保存名字.</param>
	public static bool SaveImage(string ImagePath ,string ImageName)
	{
		if (new ImagePicker ().SaveImage (ImagePath, ImageName)) {
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// 从相册获取图片
	/// </summary>
	/// <param name="_CallBack">CallBack回调.</param>
	public static void GetImageForPhoto (UnityAction<Texture2D> _CallBack,GameObject GO)
	{
		GameObject ImageObject = new GameObject ();
		ImageObject.AddComponent<ImageViewer> ();
		ImageObject.name = "ImageView";
		ImageObject.GetComponent<ImageViewer> ().CallBack = _CallBack;
		ImageObject.GetComponent<ImageViewer> ().GetImage ();
	}
	private void GetImage ()
	{
			new ImagePicker ().OpenAlbum(gameObject.name,"OpenImagePickerCallBack");
	}
	/// <summary>
	/// 相册返回值函数
	/// </summary>
	/// <param name="Result">相册返回JSON.</param>
	private void OpenImagePickerCallBack (string Result)
	{
		ImagePicker.ImagePickerResult _imageResult = JsonUtility.FromJson<ImagePicker.ImagePickerResult> (Result);
		// mCode "1" carries the picked file path, "2" means the picker is still working and shows
		// a waiting box, and "-1" carries an error message and ends the pick.
		switch (_imageResult.mCode) {
		case "1":
			StartCoroutine (LoadImage (_imageResult.Path));
			break;
		case "2":
				UguiWaitingBox.Show("图片处理中...");
			break;
		case "-1":
			UguiMessageBox.Show ("提示", _imageResult.Error);
			Destroy (this.gameObject);
			break;
		}
	}
	/// <summary>
	/// 加载图片
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="imagePath">Result.</param>
	IEnumerator LoadImage (string imagePath)
	{        
		if (!string.IsNullOrEmpty (imagePath)) {
			WWW loadtexture = new WWW ("file://" + imagePath);
			yield return loadtexture;
			// The callback is skipped when loading fails; otherwise it receives the texture with
			// trilinear filtering.
			if (string.IsNullOrEmpty (loadtexture.error) && loadtexture.texture != null) {
				Texture2D _newimage = loadtexture.texture;
				_newimage.filterMode = FilterMode.Trilinear;
				if (CallBack != null) {
					CallBack (_newimage);
				}
			}
		} else {
			UguiMessageBox.Show ("提示", "获取图片失败");
		}
        // Runs on every path after a load attempt, closing any waiting box opened for code "2" and
        // removing the helper object.
        UguiWaitingBox.Close();
		Destroy (this.gameObject);
	}
    /// <summary>
    /// 拍照
    /// </summary>
    /// <param name="_CallBack">拍照回调事件.</param>
	public static void GetImageForCamera (UnityAction<Texture2D> _CallBack)
	{
        GameObject ImageObject = new GameObject();
        ImageObject.AddComponent<ImageViewer>();
        ImageObject.name = "ImageView";
        ImageObject.GetComponent<ImageViewer>().CallBack = _CallBack;
		ImageObject.GetComponent<ImageViewer> ().GetCameraImage ();
	}
    /// <summary>
    /// 获取拍照资源
    /// </summary>
    private void GetCameraImage()
    {
        new ImagePicker().OpenCamera(gameObject.name, "OpenImagePickerCallBack");
    }
}
