/*
 * Wraps a Java Bluetooth printer object through Unity's AndroidJavaClass and AndroidJavaObject.
 * The constructor loads the Java class, gets a printer instance bound to a GameObject name and
 * calls OpenBlue. getInstance creates a single static instance once, and on later calls rebinds
 * the Java object to the new GameObject name. OpenPrint caches the device name and address so that
 * ReTryConn can reopen the same address. Off Android, the methods behind the platform check do
 * nothing and IsConn reports false.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueToothManage
{
    /// <summary>
    /// The shared instance lives in a static field, so the cached device data outlives any window
    /// that uses it.
    /// </summary>
    static BlueToothManage Init;

    public string LastDeviceName;
    /// <summary>
    /// Set only by OpenPrint on Android; ReTryConn reopens this address.
    /// </summary>
    public string LastDeviceAddress;
    public bool IsConn
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Reads the Java field "IsConn" on every access, so the value reflects the
                // plugin's current state.
                return jo.Get<bool>("IsConn");
            }
            else
            {
                return false;
            }
        }
    }
    AndroidJavaClass jc;
    AndroidJavaObject jo;

    public BlueToothManage(string GameObjectName)
    {
        
        if (Application.platform == RuntimePlatform.Android)
        {
            jc = new AndroidJavaClass("com.ralbenix.bluetoothprint.BlueToothManage");
            // The GameObject name goes to getPrinterInstance together with the class.
            jo = jc.CallStatic<AndroidJavaObject>("getPrinterInstance", GameObjectName);
            jo.Call("OpenBlue");
        }
    }

    // 单例模式, 获取对象
    public static BlueToothManage getInstance(string GameObjectName)
    {
        if (Init == null)
        {
            Init = new BlueToothManage(GameObjectName);
        }
        else
        {            
            // An existing instance keeps its cached device name and address; only the callback
            // name changes.
            Init.SetCallBackGOName(GameObjectName);
        }
        return Init;
    }

    //重新获取对象
    public void SetCallBackGOName(string GameObjectName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jo = jc.CallStatic<AndroidJavaObject>("getPrinterInstance", GameObjectName);
        }
    }
    
    //重新连接
    public void ReTryConn()
    {
        // This calls jo without a platform check, so it needs the Android object created in the
        // constructor; CloseConn and GetPrintState have the same requirement.
        jo.Call("openPrint", LastDeviceAddress);
    }

    public void CloseConn()
    {
        jo.Call("CloseConn");
    }

    public int GetPrintState()
    {
        // BlueToothPrintController reads 0 as ready and -1, -2 and -3 as error states.
        return jo.Call<int>("GetPrintState");
    }

    public void StartBlueToothSeach()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jo.Call("startSeachBlue");
        }
    }
    public void CancelSeachBlueTooth()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jo.Call("cancelSeachBlue");
        }
    }
    public void OpenPrint(string deviceName, string deviceAddress)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            LastDeviceName = deviceName;
            LastDeviceAddress = deviceAddress;
            jo.Call("openPrint", deviceAddress);
        }
    }
    public void PrintTextAndQR(string title, string qrtext, int number)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jo.Call("PrintTextAndQR", title, qrtext, number);
        }
    }
    public void PrintBitmap(int width, int height, string ByteString, int Number)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jo.Call("PrintBitmap", width, height, ByteString, Number);
        }
    }
    public void PrintBitmapESC(string ByteString, int Number)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jo.Call("PrintBitmapESC", ByteString, Number);
        }
    }

    Quaternion RotateAroundAxis(Vector3 axis, Quaternion rotaion, float angleDegrees)
    {
        axis *= Mathf.Sin(Mathf.Deg2Rad * (angleDegrees / 2));
        Quaternion rot = new Quaternion(axis.x, axis.y, axis.z, Mathf.Cos(Mathf.Deg2Rad * (angleDegrees / 2)));
        return rot * rotaion;
    }
}
