using UnityEngine;

public class ImagePicker {
    AndroidJavaClass jc;

    public ImagePicker()//初始化
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jc = new AndroidJavaClass("com.ralbenix.ImagePicker.ImagePicker");
        }
    }
    /// <summary>
	/// 打开相机
	/// ObjectName 接收消息的对象名称 CallBackName 接收消息回调函数名称
	/// </summary>
    public void OpenCamera(string ObjectName, string CallBackName)
    {
        jc.CallStatic("OpenImagePicker", ObjectName, CallBackName, PickerType.Camera.ToString());
    }
    /// <summary>
    /// 打开相册
    /// ObjectName 接收消息的对象名称 CallBackName 接收消息回调函数名称
    /// </summary>
    public void OpenAlbum(string ObjectName, string CallBackName)
    {
        jc.CallStatic("OpenImagePicker", ObjectName, CallBackName, PickerType.Album.ToString());
    }
    /// <summary>
    /// 保存图片到相册
    /// filePath：保存路径，fileName：保存文件名称
    /// </summary>
    public bool SaveImage(string filePath, string fileName)
    {
        return jc.CallStatic<bool>("SaveImageGallery", filePath, fileName, "配灯宝");
    }

    public class ImagePickerResult
    {
        /// <summary>
        /// -1出错， 1成功
        /// </summary>
        public string mCode;
        /// <summary>
        /// 图片的绝对路径，失败为null
        /// </summary>
        public string Path;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error;
    }

    /// <summary>
    /// 图片选择类型
    /// </summary>
    public enum PickerType
    {
        Camera = 0,//相机
        Album = 1,//相册
    }
}
