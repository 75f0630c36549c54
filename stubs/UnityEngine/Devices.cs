// Stand-in for Unity's devices: the camera shows the image file CAMERA_IMAGE, the microphone plays back MIC_WAV as it
// records, AudioSource is silent, and AndroidJavaClass hands the app's Java plug-ins to C# classes in stubs/Plugins.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        readonly int reqW, reqH;
        [NonSerialized] Color32[] frame;
        [NonSerialized] int playFrame;
        public WebCamTexture(int requestedWidth, int requestedHeight) : this("", requestedWidth, requestedHeight, 30) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            w = reqW = requestedWidth; h = reqH = requestedHeight; this.requestedFPS = requestedFPS;
        }
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera 0", isFrontFacing = true } };
        public float requestedFPS { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>A new frame arrives every frame after the one that started the camera.</summary>
        public bool didUpdateThisFrame => isPlaying && Time.frameCount > playFrame;
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;
        public void Play()
        {
            var img = new Texture2D(2, 2) { wrapMode = TextureWrapMode.Clamp };
            var file = Environment.GetEnvironmentVariable("CAMERA_IMAGE");
            var ok = File.Exists(file) && img.LoadImage(File.ReadAllBytes(file));
            w = reqW > 0 ? reqW : ok ? img.width : 640;
            h = reqH > 0 ? reqH : ok ? img.height : 480;
            frame = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    frame[y * w + x] = ok ? img.GetPixelBilinear((x + 0.5f) / w, (y + 0.5f) / h) : new Color32(0, 0, 0, 255);
            isPlaying = true; playFrame = Time.frameCount;
        }
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = frame?[(y + j) * w + x + i] ?? default;
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])frame?.Clone() ?? new Color32[w * h];
    }

    public sealed class AudioClip : Object
    {
        float[] buffer;
        [NonSerialized] internal float[] feed;
        [NonSerialized] internal float start;
        [NonSerialized] internal bool looping;
        [NonSerialized] int synced;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, buffer = new float[lengthSamples * channels] };

        /// <summary>While recording: the samples heard so far (as a ring when looping), and the write position.</summary>
        internal int Sync()
        {
            var n = (int)((Time.time - start) * frequency);
            if (!looping) n = Math.Min(n, samples);
            for (int k = Math.Max(synced, n - samples); k < n; k++) buffer[k % samples] = k < feed.Length ? feed[k] : 0;
            synced = n;
            return n;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (feed != null) Sync();
            Array.Copy(buffer, offsetSamples * channels, data, 0, Math.Min(data.Length, buffer.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, buffer, offsetSamples * channels, Math.Min(data.Length, buffer.Length - offsetSamples * channels));
            return true;
        }
    }

    public static class Microphone
    {
        static AudioClip rec;
        public static string[] devices => new[] { "Microphone" };
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            rec = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            rec.feed = ReadWav(Environment.GetEnvironmentVariable("MIC_WAV"), frequency);
            rec.start = Time.time; rec.looping = loop;
            return rec;
        }
        public static void End(string deviceName) { if (rec == null) return; rec.Sync(); rec.feed = null; rec = null; }
        public static bool IsRecording(string deviceName) => rec != null && (rec.looping || rec.Sync() < rec.samples);
        public static int GetPosition(string deviceName) => rec == null ? 0 : rec.Sync() % rec.samples;

        /// <summary>The first channel of a 16-bit PCM WAV file, resampled (nearest sample) to the frequency; silence without one.</summary>
        static float[] ReadWav(string file, int frequency)
        {
            if (!File.Exists(file)) return new float[0];
            var b = File.ReadAllBytes(file);
            int channels = 1, rate = frequency;
            for (int p = 12; p + 8 <= b.Length; p += 8 + BitConverter.ToInt32(b, p + 4))
            {
                var id = System.Text.Encoding.ASCII.GetString(b, p, 4);
                if (id == "fmt ") { channels = BitConverter.ToInt16(b, p + 10); rate = BitConverter.ToInt32(b, p + 12); }
                if (id != "data") continue;
                var count = Math.Min(BitConverter.ToInt32(b, p + 4), b.Length - p - 8) / 2 / channels;
                return Enumerable.Range(0, (int)((long)count * frequency / rate))
                    .Select(i => BitConverter.ToInt16(b, p + 8 + (int)((long)i * rate / frequency) * channels * 2) / 32768f).ToArray();
            }
            return new float[0];
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public void Play() { }
        public void Pause() { }
        public void UnPause() { }
    }

    public class AndroidJavaObject
    {
        internal object target;
        internal Type type;
        internal AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, args));
        public T Get<T>(string fieldName) => (T)type.GetField(fieldName).GetValue(target);

        internal object Invoke(string name, object[] args) =>
            (type.GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length) ?? throw new Exception("NoSuchMethodError: " + name)).Invoke(target, args);
        internal static T Wrap<T>(object r) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject { target = r, type = r.GetType() } : (T)r;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>A Java class "vendor.prefix.package.Class" is the C# class AndroidPlugins.package.Class in the Plugins assembly.</summary>
        public AndroidJavaClass(string className)
        {
            var tail = className.Substring(className.LastIndexOf('.', className.LastIndexOf('.') - 1) + 1);
            type = Type.GetType("AndroidPlugins." + tail + ", Plugins") ?? throw new Exception("ClassNotFoundException: " + className);
        }
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, args));
    }
}
