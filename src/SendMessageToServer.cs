/*
 * Lazily created object, kept across scenes, that posts scene-open and product-click requests to
 * GlobalClass.NetworkApi from coroutines; the static Send methods create it on first use. A scene
 * request counts as successful when the reply is '1*<id>'. The id is then kept in OpenSceneId for
 * later product clicks and the scene's count in GlobalClass.SceneClicks is raised. A SceneItem, if
 * one was passed, gets the new count, and DataHelper.AddSceneClick records the open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 服务器访问控制器
/// </summary>
public class SendMessageToServer : MonoBehaviour {
    /// <summary>
    /// 静态对象
    /// </summary>
    public static SendMessageToServer STS;

    /// <summary>
    /// Item whose shown count is refreshed after the next successful scene request; set to null
    /// once used.
    /// </summary>
    SceneItem ClickHXItem;

    /// <summary>
    /// 当前打开的场景ID
    /// </summary>
    public string OpenSceneId = string.Empty;

    /// <summary>
    /// 初始化服务器访问控制器
    /// </summary>
    public static void Init()
    {
        if (STS == null)
        {
            GameObject Obj = new GameObject("STSObject");
            Obj.AddComponent<SendMessageToServer>();
            DontDestroyOnLoad(Obj);
            STS = Obj.GetComponent<SendMessageToServer>();
        }
    }

    /// <summary>
    /// 更具场景名称去服务器查询是否允许打开答案
    /// </summary>
    /// <param name="Scene_id">场景名称</param>
    public static void SendSceneMessage(string Scene_id)
    {

        if (STS == null)
        {
            Init();
        }
        STS.SceneClick(Scene_id);
    }


    /// <summary>
    /// The item's GameObject name serves as the scene id.
    /// </summary>
    public static void SendSceneMessage(SceneItem Item)
    {
        if (STS == null)
        {
            Init();
        }
        STS.ClickHXItem = Item;
        STS.SceneClick(Item.name);
    }

    public void SceneClick(string Scene_id)
    {
        StartCoroutine(Scene_Click(Scene_id));
    }

    IEnumerator Scene_Click(string Scene_id)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "openscenenum");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("sceneid", Scene_id);
        message.AddField("brandid", UserDataHelper.Brand);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            string[] parts = NetworkObject.text.Split('*');
            // Any other reply, such as a different flag, no '*' or more than one '*', is ignored,
            // leaving OpenSceneId and the counts unchanged.
            if (parts.Length == 2 && parts[0] == "1")
            {
                OpenSceneId = parts[1];
                //添加点击统计
                if (GlobalClass.SceneClicks.Contains(Scene_id))
                {
                    // Counts are stored as strings, so '4' is parsed, incremented and stored back
                    // as '5'; an unseen id starts at '1'.
                    GlobalClass.SceneClicks[Scene_id] = (int.Parse(GlobalClass.SceneClicks[Scene_id].ToString()) + 1).ToString();
                }
                else
                {
                    GlobalClass.SceneClicks.Add(Scene_id, "1");
                }
                //需要更新访问人次
                if (ClickHXItem != null)
                {
                    // Looks up the count by the item's name, which is the Scene_id passed in by
                    // SendSceneMessage(SceneItem).
                    ClickHXItem.ClickCount = int.Parse(GlobalClass.SceneClicks[ClickHXItem.name].ToString());
                    ClickHXItem = null;
                }
                DataHelper.AddSceneClick(Scene_id);
            }
        }

    }

    /// <summary>
    /// 发送商品点击消息
    /// </summary>
    /// <param name="Product_Id">商品ID</param>
    public static void SendProductMessage(string Product_Id)
    {
        if (STS == null)
        {
            Init();
        }
        STS.ProductClick(Product_Id);
    }

    public void ProductClick(string Product_Id)
    {
        StartCoroutine(Product_Click(Product_Id));
    }

    IEnumerator Product_Click(string Product_Id)
    {
        WWWForm message = new WWWForm();
        message.AddField("a", "productclick");
        message.AddField("username", UserDataHelper.User_Name);
        // Sends the id from the last successful scene request, or an empty string if none has
        // succeeded yet.
        message.AddField("sceneid", OpenSceneId);
        message.AddField("productid", Product_Id);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        // The reply is awaited but not read.
        yield return NetworkObject;
    }

}
