// Issue 5: the QR scanner reads the camera image; a Bluetooth label lands as a PNG.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZXing;

[Collection("engine")]
public class DeviceTests
{
    static readonly string dir = Path.Combine(Path.GetTempPath(), "device-tests-" + Environment.ProcessId);

    public DeviceTests()
    {
        EngineHost.Reset();
        EngineHost.ManualClock = true;
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        EngineHost.RegisterScene("Empty", () => { });
        SceneManager.LoadScene("Empty");
        Frames(1);
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

    [Fact]
    public void QRViewerReadsTheCameraImage()
    {
        var qr = new Texture2D(256, 256);
        qr.SetPixels32(new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = { Width = 256, Height = 256 } }.Write("PD-1234"));
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", Path.Combine(dir, "qr.png"));
        File.WriteAllBytes(Path.Combine(dir, "qr.png"), qr.EncodeToPNG());
        string read = null;
        QRViewer.Show(s => read = s);
        for (int i = 0; i < 2000 && read == null; i++) { EngineHost.Frame(); Thread.Sleep(1); }
        Assert.Equal("PD-1234", read);
    }

    [Fact]
    public void PrintedLabelLandsAsPng()
    {
        Environment.SetEnvironmentVariable("PRINTER_OUT", Path.Combine(dir, "out"));
        var label = new Texture2D(384, 200);
        for (int x = 0; x < 100; x++) label.SetPixel(x, 0, Color.white);
        BlueToothPrintController.Show(label);
        Frames(2);
        var bp = GameObject.Find("BlueToothPrintCanvas").GetComponent<BlueToothPrintController>();
        bp.ShowSeachWidows();
        Frames(2);
        bp.DeviceList.GetChild(0).GetComponent<Toggle>().isOn = true;
        bp.Conn();
        Frames(2);
        Assert.True(bp.PrintSubmitBtn.interactable);
        bp.NumberInputField.text = "1";
        bp.PrintSumbit();
        var png = new Texture2D(2, 2);
        png.LoadImage(File.ReadAllBytes(Directory.GetFiles(Path.Combine(dir, "out")).Single()));
        Assert.Equal((384, 200), (png.width, png.height));
        Assert.Equal(new[] { Color.white, Color.black, Color.black }, new[] { png.GetPixel(99, 0), png.GetPixel(100, 0), png.GetPixel(99, 1) });
    }
}
