/*
 * Keeps one object alive across scene loads that runs two polling loops, each repeating every 60
 * seconds. One loop sends the user back to the Login scene once UserDataHelper.ExpirationTime has
 * passed. The other fetches per-scene use counts from the server as XML and passes the counts that
 * changed to a background thread, which writes them through DataHelper.UpdateSceneClick. It then
 * replaces GlobalClass.SceneClicks with the fresh table. CreatApplicationController creates the
 * object, Start begins both loops, and OnDestroy aborts the most recent worker thread.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading;
using System.Xml;
using System;

/// <summary>
/// 应用全局控制器
/// </summary>
public class ApplicationController : MonoBehaviour {

    /// <summary>
    /// 静态实例
    /// </summary>
    public static ApplicationController Init;
     

    /// <summary>
    /// Worker started by each successful poll; the field holds only the latest one, so OnDestroy
    /// can reach only that thread.
    /// </summary>
    Thread updateClickThread;

    /// <summary>
    /// 创建应用全局控制器
    /// </summary>
    public static void CreatApplicationController()
    {
        // Init blocks a second instance, and DontDestroyOnLoad keeps the first across scene
        // changes, so repeated calls (as from MenuController.Start) do nothing.
        if (Init == null)
        {
            GameObject Obj = new GameObject();
            Obj.AddComponent<ApplicationController>();
            Obj.name = "ApplicationController";
            Init = Obj.GetComponent<ApplicationController>();
            DontDestroyOnLoad(Obj);
        }
    }

	// Use this for initialization
	void Start () {
        StartCoroutine("GetUserExpirationTime");
       StartCoroutine("GetSceneClickCount");
    }
      

    IEnumerator GetUserExpirationTime()
    {
        yield return new WaitForSeconds(60);
        // Checked once a minute; once the time is past, memory is cleared, Login is loaded and
        // this object is destroyed, which also ends the click-count loop.
        if (UserDataHelper.ExpirationTime < DateTime.Now)
        {
            GlobalClass.ClearMemory();
            SceneManager.LoadScene("Login");
            Destroy(gameObject);
        }
        else
        {
            // Otherwise the check repeats by starting a new run of this coroutine and waiting on
            // it.
            yield return StartCoroutine("GetUserExpirationTime");
        }
    }
    /// <summary>
    /// 从服务器获取当前场景点击次数
    /// </summary>
    /// <returns></returns>
    IEnumerator GetSceneClickCount()
    {
        yield return new WaitForSeconds(60);
        WWWForm message = new WWWForm();
        message.AddField("a", "sceneuse");
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(NetworkObject.text);
            // Expects a root element named note whose children each carry id and usenum
            // attributes; a child without them throws here.
            XmlNodeList SceneList = doc.SelectSingleNode("note").ChildNodes;
            Hashtable results = new Hashtable();
            Hashtable clickResult = new Hashtable();
            foreach (XmlNode SceneNode in SceneList)
            {
                // Hashtable.Add throws if the reply lists the same id twice.
                results.Add(SceneNode.Attributes["id"].Value, SceneNode.Attributes["usenum"].Value);
                // A scene goes to clickResult only when its server count differs from the previous
                // poll's value. Example: a stored '5' against a server '7' queues that id with
                // '7'. When SceneClicks is null or lacks the id, the lookup yields null and
                // Convert.ToString gives an empty string, so the scene counts as changed.
                if (SceneNode.Attributes["usenum"].Value != Convert.ToString(GlobalClass.SceneClicks?[SceneNode.Attributes["id"].Value]))
                {
                    clickResult.Add(SceneNode.Attributes["id"].Value, SceneNode.Attributes["usenum"].Value);
                }
            }
            // The database writes run on a separate thread so they do not hold up the frame loop;
            // the changed-count table is passed as the start argument.
            updateClickThread = new Thread(new ParameterizedThreadStart(UpdateSceneClick));
            updateClickThread.Start(clickResult);
            // Replaced only after the worker starts; the worker reads its own clickResult table,
            // not this one.
            GlobalClass.SceneClicks = results;
        }
        // Runs whether or not the request failed, so a network error only skips one round.
        yield return StartCoroutine("GetSceneClickCount");
    }
    /// <summary>
    /// 更新场景浏览次数
    /// </summary>
    /// <param name="clickCounts"></param>
    void UpdateSceneClick(object clickCounts)
    {
        // Runs off the main thread: creates one DataHelper, writes each changed id/count pair as
        // strings, then closes it.
        DataHelper dataHelper = new DataHelper();
        Hashtable sceneClicks = (Hashtable)clickCounts;
        foreach (DictionaryEntry de in sceneClicks)
        {
            dataHelper.UpdateSceneClick(de.Key.ToString(), de.Value.ToString());
        }
        dataHelper.Close();
    }

    private void OnDestroy()
    {
        if (updateClickThread != null)
        {
            // Stops a database update still in progress when the controller is destroyed, for
            // example after the expiration check returns to Login.
            updateClickThread.Abort();
        }
    }
        
}
