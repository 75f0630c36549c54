/*
 * Holds one scene's id, title, cover image, URL and local file path, all set together by the
 * constructor.
 */
using UnityEngine;

public struct SceneInformation {
    public string Scene_Title;      //场景名字
    public string Scene_Image;      //场景封面
    public string Scene_Url;        //场景Url
    public string Scene_ID;         //场景ID
    public string Scene_Path;       //场景文件本地存储路径

    public SceneInformation(string id, string title, string image, string url, string path) {
        this.Scene_ID = id;
        this.Scene_Title = title;
        this.Scene_Image = image;
        this.Scene_Url = url;
        this.Scene_Path = path;
    }
}
