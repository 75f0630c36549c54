/*
 * Shows a single shared waiting dialog loaded from the WaitingBoxCanvas resource and tracked in
 * the static WaitingBox. The static Show overloads create it on first use or update the existing
 * one. The WWW overloads start a coroutine that waits for the request and then calls the
 * completion callback. They also start a timer coroutine that reveals the close button after
 * TimeOutSpeed seconds. SelfClose runs the close callback and destroys the dialog; Close destroys
 * it without callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class UguiWaitingBox :MonoBehaviour
{


    /// <summary>
    /// 等待完成委托
    /// </summary>
    public  UnityEngine.Events.UnityAction<WWW> WaitingComplete;

    /// <summary>
    /// 等待关闭委托
    /// </summary>
    public UnityEngine.Events.UnityAction WaitingClose; 

    /// <summary>
    /// Static handle to the one live dialog; null means none is shown, and each Show overload tests
    /// it to choose between creating and reusing.
    /// </summary>
    public   static GameObject  WaitingBox = null;                  //实例化对象


    public  Text Message;                           //等待描述


    public  GameObject CloseBtn;                            //关闭按钮


    /// <summary>
    /// Seconds accumulated by ITimer; a reusing Show call resets it to 0 only while the close
    /// button is still hidden.
    /// </summary>
    public float TimeOut = 0f;                            //超时计时器


    public float TimeOutSpeed = 30f;                     //超时值
    
    /// <summary>
    /// Keeps a second timer coroutine from starting while one is already running, when ShowBox is
    /// called again before the timeout.
    /// </summary>
    private  bool IsStartTimer = false;


    public void ShowBox(string message)
    {
        // IStartWWW only calls its callback while WaitingComplete is non-null, so clearing it here
        // turns any request still running into a silent wait.
        WaitingComplete = null;
        Message.text = message;
    }
    public void ShowBox(string message, WWW wwwObject, UnityEngine.Events.UnityAction<WWW> _Complete)
    {
        Message.text = message;
        WaitingComplete = _Complete;
        StartCoroutine(IStartWWW(wwwObject, _Complete));
        if (!IsStartTimer)
        {
            StartCoroutine(ITimer());
        }
    }

    public void ShowBox(string message, WWW wwwObject, UnityEngine.Events.UnityAction<WWW> _Complete,UnityEngine.Events.UnityAction _WaitingClose)
    {
        Message.text = message;
        WaitingComplete = _Complete;
        WaitingClose = _WaitingClose;
        StartCoroutine(IStartWWW(wwwObject, _Complete));
        if (!IsStartTimer)
        {
            StartCoroutine(ITimer());
        }
    }

    private  IEnumerator IStartWWW(WWW NetworkObject, UnityEngine.Events.UnityAction<WWW> Complete)
    {
        // Yielding a WWW suspends until the request ends, whether it succeeded or failed; the
        // callback receives the WWW to inspect.
        yield return NetworkObject;
        if (WaitingComplete != null)
        {
            Complete(NetworkObject);
        }
    }

    /// <summary>
    /// 超时后出现可关闭按钮
    /// </summary>
    private  IEnumerator ITimer()
    {
        IsStartTimer = true;
        // Example: with TimeOutSpeed 30 at about 60 frames per second, the loop runs roughly 1800
        // frames. TimeOut is not reset here, so a timer started after it already reached the limit
        // exits at once.
        while (TimeOut < TimeOutSpeed)
        {
            TimeOut += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // The close button appears only if a completion callback is still pending. If the
        // text-only Show cleared it in the meantime, the button stays hidden.
        if (WaitingComplete != null)
        {
            CloseBtn.SetActive(true);
        }
        IsStartTimer = false;
    }

    /// <summary>
    ///  等待排队提示
    /// </summary>
    /// <param name="message">提示信息</param>
    public static void Show(string message)
    {
        if (WaitingBox == null)
        {
            GameObject WaitingCanvas = (GameObject)Instantiate(Resources.Load("WaitingBoxCanvas"));
            WaitingCanvas.name = "WaitingBoxCanvas";
            WaitingCanvas.GetComponent<UguiWaitingBox>().ShowBox(message);
            WaitingBox = WaitingCanvas;
        }
        else
        {
            // Reusing the box for a plain message drops any pending callback, so an earlier
            // request finishes without calling back.
            WaitingBox.GetComponent<UguiWaitingBox>().WaitingComplete = null;

            WaitingBox.GetComponent<UguiWaitingBox>().Message.text = message;
        }
    }
    /// <summary>
    ///  等待排队提示带一个用WWW对象加载的后值完成以后回调
    /// </summary>
    /// <param name="message">提示信息</param>
    /// <param name="wwwObject">等待的WWW</param>
    /// <param name="Complete">完成委托</param>
    public static void Show(string message, WWW wwwObject, UnityEngine.Events.UnityAction<WWW> Complete)
    {
        if (WaitingBox == null)
        {
            GameObject WaitingCanvas = (GameObject)Instantiate(Resources.Load("WaitingBoxCanvas"));
            WaitingCanvas.name = "WaitingBoxCanvas";
            WaitingCanvas.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete);
            WaitingBox = WaitingCanvas;
        }
        else
        {
            WaitingBox.GetComponent<UguiWaitingBox>().Message.text = message;
            // The timeout is reset only while the close button is hidden; once the button has
            // appeared, it stays available.
            if (!WaitingBox.GetComponent<UguiWaitingBox>().CloseBtn.activeSelf)
            {

                WaitingBox.GetComponent<UguiWaitingBox>().TimeOut = 0f;
            }
            // Each call starts its own request coroutine on the same instance. Every such
            // coroutine calls its own callback when done, as long as WaitingComplete is non-null
            // at that moment.
            WaitingBox.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete);
        }


    }

    /// <summary>
    ///  等待排队提示带一个用WWW对象加载的后值完成以后回调
    /// </summary>
    /// <param name="message">提示信息</param>
    /// <param name="wwwObject">等待的WWW</param>
    /// <param name="Complete">完成委托</param>
    /// <param name="WaitClose">关闭委托</param>
    public static void Show(string message, WWW wwwObject, UnityEngine.Events.UnityAction<WWW> Complete, UnityEngine.Events.UnityAction WaitClose)
    {
        if (WaitingBox == null)
        {
            GameObject WaitingCanvas = (GameObject)Instantiate(Resources.Load("WaitingBoxCanvas"));
            WaitingCanvas.name = "WaitingBoxCanvas";
            WaitingCanvas.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete, WaitClose);
            WaitingBox = WaitingCanvas;
        }
        else
        {
            WaitingBox.GetComponent<UguiWaitingBox>().Message.text = message;
            if (!WaitingBox.GetComponent<UguiWaitingBox>().CloseBtn.activeSelf)
            {

                WaitingBox.GetComponent<UguiWaitingBox>().TimeOut = 0f;
            }
            WaitingBox.GetComponent<UguiWaitingBox>().ShowBox(message, wwwObject, Complete, WaitClose);
        }


    }




    /// <summary>
    /// Runs the close callback first, then clears the timer and callback state and destroys the
    /// shared dialog, which contains this component.
    /// </summary>
    public void SelfClose()
    {
        if (WaitingClose != null)
        {
            WaitingClose();
        }
        IsStartTimer = false;
        WaitingComplete= null;
        Destroy(WaitingBox);
        WaitingBox = null;

    }
    /// <summary>
    /// Destroys the dialog without invoking WaitingClose; it does nothing when no dialog exists.
    /// </summary>
    public static void Close()
    {

        if (WaitingBox != null)
        {
            Destroy(WaitingBox);
            WaitingBox = null;
        }
    }


}
