// Stand-in for the app's Java plug-ins (Bluetooth label printer, image picker, APK installer), reached by AndroidJavaClass; they answer by UnitySendMessage.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace AndroidPlugins
{
    static class Unity
    {
        internal static void SendMessage(string obj, string method, object arg) =>
            EngineHost.Post(() => GameObject.Find(obj)?.SendMessage(method, arg as string ?? JsonSerializer.Serialize(arg)));
        internal static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;
    }
}

namespace AndroidPlugins.bluetoothprint
{
    /// <summary>Finds the printers named by PRINTERS; each printed label lands in PRINTER_OUT.</summary>
    public class BlueToothManage
    {
        static readonly BlueToothManage printer = new BlueToothManage();
        static int jobs;
        string callback;
        public bool IsConn;

        public static BlueToothManage getPrinterInstance(string callbackObject) { printer.callback = callbackObject; return printer; }
        static string[] Printers => Unity.Setting("PRINTERS", "PZB-200").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        static string Address(int i) => "00:15:83:00:00:" + i.ToString("X2");
        void Send(string method, string code, string name = null, string address = null) =>
            Unity.SendMessage(callback, method, new { mCode = code, deviceName = name, deviceAddress = address });

        public void OpenBlue() { }
        public void cancelSeachBlue() { }
        public void startSeachBlue()
        {
            Send("SeachBlueResult", "SeachBlueStart");
            var names = Printers;
            for (int i = 0; i < names.Length; i++) Send("SeachBlueResult", "SeachBlueResult", names[i], Address(i));
            Send("SeachBlueResult", "SeachBlueEnd");
        }
        public void openPrint(string address)
        {
            var names = Printers;
            var i = Enumerable.Range(0, names.Length).FirstOrDefault(k => Address(k) == address, -1);
            IsConn = i >= 0;
            Send("ConnPrinterResult", IsConn ? "ConnSuccess" : "ConnFailed", IsConn ? names[i] : null, address);
        }
        public void CloseConn() { IsConn = false; Send("BlueConnStateResult", "DisConn"); }
        public int GetPrintState() => 0;

        /// <summary>TSPL bitmap: rows of width/8 bytes, bytes right to left, bit i = pixel 8x+i, 1 = white.</summary>
        public void PrintBitmap(int w, int h, string bitmap, int copies)
        {
            var d = Convert.FromBase64String(bitmap);
            int row = w / 8;
            var tex = new Texture2D(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    tex.SetPixel(x, y, x >= row * 8 || (d[row * y + row - 1 - x / 8] >> (x % 8) & 1) == 1 ? Color.white : Color.black);
            Save(tex.EncodeToPNG(), "png", copies);
        }
        /// <summary>ESC/POS: ESC 3 0, then bands of ESC * 33 nL nH with 3 bytes a column (right to left, top bit first, 1 = black) and LF.</summary>
        public void PrintBitmapESC(string bitmap, int copies)
        {
            var d = Convert.FromBase64String(bitmap);
            int w = d[6] + d[7] * 256, bands = 0;
            while (3 + (bands + 1) * (6 + 3 * w) <= d.Length && d[3 + bands * (6 + 3 * w) + 1] == 42) bands++;
            var tex = new Texture2D(w, bands * 24);
            for (int j = 0; j < bands; j++)
                for (int c = 0; c < w; c++)
                    for (int bit = 0; bit < 24; bit++)
                        tex.SetPixel(w - 1 - c, j * 24 + bit, (d[3 + j * (6 + 3 * w) + 5 + c * 3 + bit / 8] >> (7 - bit % 8) & 1) == 1 ? Color.black : Color.white);
            Save(tex.EncodeToPNG(), "png", copies);
        }
        public void PrintTextAndQR(string text, string qr, int copies) => Save(Encoding.UTF8.GetBytes(text + "\n" + qr + "\n"), "txt", copies);

        static void Save(byte[] data, string ext, int copies)
        {
            var dir = Unity.Setting("PRINTER_OUT", Path.Combine(Application.persistentDataPath, "Printed"));
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, $"label-{DateTime.Now:yyyyMMdd-HHmmss}-{++jobs}.{ext}");
            File.WriteAllBytes(file, data);
            Console.WriteLine($"print {file} x{copies}");
        }
    }
}

namespace AndroidPlugins.ImagePicker
{
    /// <summary>The album is the folder ALBUM_DIR; the camera takes a frame of the camera stand-in.</summary>
    public static class ImagePicker
    {
        static string Album => Unity.Setting("ALBUM_DIR", Path.Combine(Application.persistentDataPath, "Album"));

        public static void OpenImagePicker(string objectName, string method, string type)
        {
            var path = type == "Camera" ? Photo() : !Directory.Exists(Album) ? null : new DirectoryInfo(Album).GetFiles()
                .Where(f => f.Extension.ToLower() is ".jpg" or ".jpeg" or ".png").OrderBy(f => f.LastWriteTimeUtc).LastOrDefault()?.FullName;
            Unity.SendMessage(objectName, method, path != null ? new { mCode = "1", Path = path, Error = (string)null }
                : new { mCode = "-1", Path = (string)null, Error = "No image in the album" });
        }
        static string Photo()
        {
            var cam = new WebCamTexture(0, 0);
            cam.Play();
            var tex = new Texture2D(cam.width, cam.height);
            tex.SetPixels32(cam.GetPixels32());
            Directory.CreateDirectory(Application.temporaryCachePath);
            var file = Path.Combine(Application.temporaryCachePath, "photo.jpg");
            File.WriteAllBytes(file, tex.EncodeToJPG());
            return file;
        }
        public static bool SaveImageGallery(string path, string name, string album)
        {
            if (!File.Exists(path)) return false;
            Directory.CreateDirectory(Album);
            File.Copy(path, Path.Combine(Album, name + Path.GetExtension(path)), true);
            return true;
        }
    }
}

namespace AndroidPlugins.installapp
{
    /// <summary>Records the APK it is asked to install.</summary>
    public static class ToolController
    {
        public static string Installed;
        public static void Install(string apkPath) { Installed = apkPath; Console.WriteLine("install " + apkPath); }
    }
}
