/*
 * Watches for a hardware key while the app runs. Show creates a persistent GameObject holding the
 * expected key id, and Start launches a background thread that checks once a second whether the
 * first attached key still reports that id, clearing VikeyID when it does not. Update on the main
 * thread sees the empty id and shows a message box whose button stops the loop and quits the
 * application.
 */
using System.Threading;
using UnityEngine;


public class MonitorVikeyer: MonoBehaviour
{
    private Thread MonitorThread;
    private bool MonitorState = true;
    private string VikeyID;
    /// <summary>
    /// The first instance to wake becomes Init; later instances leave it unchanged.
    /// </summary>
    public  static MonitorVikeyer Init;

    public static void Show(string VikeyID)
    { 
        GameObject VikeyObject = new GameObject("MonitorVikeyer");
        MonitorVikeyer mVK= VikeyObject.AddComponent<MonitorVikeyer>();
        mVK.VikeyID = VikeyID;
  
    }
    void Awake()
    {
        if(Init==null)
        {
            Init = this;
        }

    }
    void OnDestroy()
    {
        if(MonitorThread!=null)
            MonitorThread.Abort();
    }


    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        MonitorThread = new Thread(new ThreadStart(Monitor));
        MonitorThread.Start();
    }

    // Update is called once per frame
    void Update()
    {
        // Show is called on every frame for as long as the id stays empty.
        if (string.IsNullOrEmpty(VikeyID))
        {
            UguiMessageBox.Show("提示", "未检测到加密狗", UguiMessageButtonStyle.Ok, (UguiMessageButton ubtn) => { MonitorState = false; Application.Quit(); });
        }
    }
    private void Monitor()
    {
        try
        {

            // The loop ends when the message-box callback sets MonitorState to false; any
            // exception also ends the thread, with nothing reported.
            while (MonitorState)
            {
                
                if (!Vikey.GetVikey(VikeyID))
                {
                    // Clearing the id is the only signal passed to the main thread; the UI
                    // reaction happens in Update because Unity's API is used from the main thread.
                    VikeyID = string.Empty;
                }
                Thread.Sleep(1000);

            }
        }
        catch
        {
         
        }



       
        
    }

}
