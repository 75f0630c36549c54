/*
 * Records speech from the first microphone for at most about ten seconds, trims the looping
 * capture to what was actually recorded, converts it to 16-bit PCM bytes and posts them with a
 * signed Authorization header to Url; the recognized text goes into the InputField handed to Show.
 * StartRecording and EndRecording are driven by the listen button, and Update counts elapsed time
 * and ends the take on its own after ten seconds. EndRecording stores the microphone position in
 * Length, which GetRecordData and SaveRecordData then use to size the trimmed clip. UploadAli
 * disables the button while a request is in flight and restores the idle label on every outcome.
 * Separate helpers write a 44-byte PCM WAV header, either over a file or into a memory buffer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;
using System;
using System.Security.Cryptography;
using System.IO;

public class ASRController : MonoBehaviour
{
    public RectTransform Box;
    public Text TimeText;
    /// <summary>
    /// Number of sample frames captured when recording stopped, taken from Microphone.GetPosition;
    /// it sizes the trimmed clip.
    /// </summary>
    [SerializeField]
    private int Length;
    public string AccessKeyID = string.Empty;
    public string AccessKeySecret = string.Empty;
    /// <summary>
    /// Device name passed to every Microphone call; StartRecording overwrites it with the first
    /// listed device.
    /// </summary>
    public string MicrophoneDevices = string.Empty;
    public string Url = "https://nlsapi.aliyun.com/recognize?model=chat&version=2.0";
    AudioClip m_clip;
    bool isRecording;
    //录制时间
    private float audioTime;
    public Button ListenBtn;
    private InputField ResultInputField;
    /// <summary>
    /// Instantiates the ASRCanvas prefab from Resources and passes it the target field; the prefab
    /// root must carry this component or GetComponent returns null.
    /// </summary>
    public static void Show(InputField Field)
    {
        GameObject canvas = (GameObject)GameObject.Instantiate(Resources.Load("ASRCanvas"));
        canvas.GetComponent<ASRController>().ResultInputField = Field;
    }

    // Use this for initialization
    void Start()
    {
        // Slides the panel into view over 0.3 seconds; Close reverses this to -100.
        Box.DOAnchorPosY(0, 0.3f);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume (pauseStatus false) any running take is discarded: the microphone is stopped
        // without reading its position, so nothing is uploaded and the UI returns to idle.
        if (!pauseStatus)
        {
            TimeText.text = string.Empty;
            audioTime = 0f;
            ListenBtn.transform.Find("Text").GetComponent<Text>().text = "按下说话";
            if (Microphone.devices.Length > 0)
            {
                if (Microphone.IsRecording(MicrophoneDevices))
                {
                    isRecording = false;
                    Microphone.End(MicrophoneDevices);
                }
            }
        }
    }
    public void StartRecording()
    {
        if (Microphone.devices.Length > 0)
        {
            MicrophoneDevices = Microphone.devices[0];
            TimeText.text = "0S";
            // At 16000 Hz an 11-second buffer holds 176000 frames; stopping after 3.5 seconds
            // leaves the position near 56000, which becomes Length.
            m_clip = Microphone.Start(MicrophoneDevices, true, 11, 16000);//缓冲长于10秒的录音上限，停止时位置尚未回绕
            isRecording = true;
            audioTime = 0f;
            ListenBtn.transform.Find("Text").GetComponent<Text>().text = "录音中...";
        }
    }

    public void EndRecording()
    {
        // Gates on Microphone.IsRecording rather than isRecording, so the timeout path in Update
        // still gets through, while a repeated call after the device has stopped does nothing.
        if (Microphone.devices.Length > 0 && Microphone.IsRecording(MicrophoneDevices))
        {
            isRecording = false;
            // The position must be read before Microphone.End; zero or less means nothing was
            // captured and the take is dropped without an upload.
            Length = Microphone.GetPosition(MicrophoneDevices);
            Microphone.End(MicrophoneDevices);
            if (Length <= 0)
            {
                TimeText.text = string.Empty;
                ListenBtn.transform.Find("Text").GetComponent<Text>().text = "按下说话";
                return;
            }
            ListenBtn.transform.Find("Text").GetComponent<Text>().text = "识别中...";
            // The upload body is the trimmed raw PCM from GetRecordData, with no WAV header.
            StartCoroutine(UploadAli(GetRecordData(m_clip)));
        }
    }
    private void Update()
    {
        if (isRecording)
        {
            // The displayed time comes from frame delta time, not from the microphone position.
            audioTime += Time.deltaTime;
            TimeText.text = audioTime.ToString("0.0") + "S";
            if (audioTime > 10f)
            {
                // Clearing the flag first stops the timer from firing again on later frames;
                // EndRecording still runs because it checks the device, not the flag.
                isRecording = false;
                EndRecording();
            }
        }
    }


    /// <summary>
    /// Copies the first Length * channels interleaved samples of the looping clip into a new
    /// non-streaming clip of Length frames and returns its PCM bytes from GetClipData; for example,
    /// mono with Length 48000 gives 48000 floats and 96000 bytes. Length must not exceed the clip's
    /// sample count, or the copy indexes past samples.
    /// </summary>
    private byte[] GetRecordData(AudioClip beforeclip)
    {
        byte[] temp = GetClipData(beforeclip);
        float[] samples = new float[beforeclip.samples * beforeclip.channels];
        beforeclip.GetData(samples, 0);//样本数据
        float[] recordSamples = new float[Length * beforeclip.channels];
        for (int i = 0; i < recordSamples.Length; i++)
        {
            recordSamples[i] = samples[i];
        }//前TimeLength个数据写入
        AudioClip afterclip = AudioClip.Create(beforeclip.name, Length, beforeclip.channels, beforeclip.frequency, false);
        afterclip.SetData(recordSamples, 0);
        return GetClipData(afterclip);
    }
    /// <summary>
    /// Trims the clip in the same way as GetRecordData, then writes ASR.wav under
    /// GlobalClass.persistentDataPath. CreateEmpty reserves the header space, ConvertAndWrite
    /// appends the samples, and WriteHeader must come last because it takes the RIFF size from the
    /// final stream length.
    /// </summary>
    public void SaveRecordData(AudioClip beforeclip)
    {
        byte[] temp = GetClipData(beforeclip);
        //录制前TimeLength的声音
        float[] samples = new float[beforeclip.samples * beforeclip.channels];
        beforeclip.GetData(samples, 0);//样本数据
        float[] recordSamples = new float[Length * beforeclip.channels];
        for (int i = 0; i < recordSamples.Length; i++)
        {
            recordSamples[i] = samples[i];
        }//前TimeLength个数据写入
        AudioClip afterclip = AudioClip.Create(beforeclip.name, Length, beforeclip.channels, beforeclip.frequency, false);
        afterclip.SetData(recordSamples, 0);

        using (System.IO.FileStream fs = CreateEmpty(GlobalClass.persistentDataPath + "/ASR.wav"))
        {
            ConvertAndWrite(fs, afterclip);
            WriteHeader(fs, afterclip);
        }
    }
    /// <summary>
    /// Seeks to the start and overwrites the 44 placeholder bytes with a PCM header: the RIFF size,
    /// a 16-byte fmt chunk (format 1, channels, rate, byte rate, block align, 16 bits), then the
    /// data size samples * channels * 2. For 16000 Hz mono the byte rate is 32000 and the block
    /// align is 2.
    /// </summary>
    private void WriteHeader(FileStream stream, AudioClip clip)
    {
        int hz = clip.frequency;
        int channels = clip.channels;
        int samples = clip.samples;
        stream.Seek(0, SeekOrigin.Begin);

        Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
        stream.Write(riff, 0, 4);

        // GetBytes on a long yields 8 bytes; only the low four are written, in little-endian order
        // on typical platforms.
        Byte[] chunkSize = BitConverter.GetBytes(stream.Length - 8);
        stream.Write(chunkSize, 0, 4);

        Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
        stream.Write(wave, 0, 4);

        Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
        stream.Write(fmt, 0, 4);

        Byte[] subChunk1 = BitConverter.GetBytes(16);
        stream.Write(subChunk1, 0, 4);

        UInt16 pcmFormat = 1;

        Byte[] audioFormat = BitConverter.GetBytes(pcmFormat);
        stream.Write(audioFormat, 0, 2);

        // channels is an int, so GetBytes gives 4 bytes, and only the first two go into the 16-bit
        // field.
        Byte[] numChannels = BitConverter.GetBytes(channels);
        stream.Write(numChannels, 0, 2);

        Byte[] sampleRate = BitConverter.GetBytes(hz);
        stream.Write(sampleRate, 0, 4);

        Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2); // sampleRate * bytesPerSample*number of channels, here 44100*2*2
        stream.Write(byteRate, 0, 4);

        UInt16 blockAlign = (ushort)(channels * 2);
        stream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

        UInt16 bps = 16;
        Byte[] bitsPerSample = BitConverter.GetBytes(bps);
        stream.Write(bitsPerSample, 0, 2);

        Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
        stream.Write(datastring, 0, 4);

        Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
        stream.Write(subChunk2, 0, 4);
    }

    /// <summary>
    /// FileMode.Create truncates any existing file, then 44 zero bytes are written so sample data
    /// starts at offset 44; the caller owns and must dispose the returned stream.
    /// </summary>
    private FileStream CreateEmpty(string filepath)
    {
        FileStream fileStream = new FileStream(filepath, FileMode.Create);
        byte emptyByte = new byte();

        for (int i = 0; i < 44; i++) //preparing the header
        {
            fileStream.WriteByte(emptyByte);
        }

        return fileStream;
    }

    private void ConvertAndWrite(FileStream fileStream, AudioClip clip)
    {
        // The buffer is sized by clip.samples alone, so GetData fills only that many interleaved
        // values.
        float[] samples = new float[clip.samples];

        clip.GetData(samples, 0);

        Int16[] intData = new Int16[samples.Length];
        //converting in 2 float[] steps to Int16[], //then Int16[] to Byte[]

        Byte[] bytesData = new Byte[samples.Length * 2];
        //bytesData array is twice the size of
        //dataSource array because a float converted
        //in Int16 is 2 bytes.

        int rescaleFactor = 32767; //to convert float to Int16

        for (int i = 0; i < samples.Length; i++)
        {
            // Scaling by 32767 and casting truncates toward zero: 0.5 becomes 16383 (from 16383.5)
            // and -1.0 becomes -32767.
            intData[i] = (short)(samples[i] * rescaleFactor);
            Byte[] byteArr = BitConverter.GetBytes(intData[i]);
            byteArr.CopyTo(bytesData, i * 2);
        }

        fileStream.Write(bytesData, 0, bytesData.Length);
    }

    /// <summary>
    /// 将Clip转Byte[]
    /// </summary>
    /// <param name="clip"></param>
    /// <returns></returns>
    public static byte[] GetClipData(AudioClip clip)
    {
        // A null clip yields null. Otherwise each float becomes two bytes in BitConverter order,
        // for example 0.25 → 8191 (from 8191.75), stored low byte first on little-endian machines.
        if (clip == null)
        {
            return null;
        }

        float[] samples = new float[clip.samples];

        clip.GetData(samples, 0);
        Byte[] bytesData = new Byte[samples.Length * 2];
        //bytesData array is twice the size of
        //dataSource array because a float converted
        //in Int16 is 2 bytes.
        int rescaleFactor = 32767; //to convert float to Int16
        for (int i = 0; i < samples.Length; i++)
        {
            var val = (short)(samples[i] * rescaleFactor);
            var b = BitConverter.GetBytes(val);
            bytesData[i * 2] = b[0];
            bytesData[i * 2 + 1] = b[1];
        }

        // A clip with zero samples produces an empty array, which is returned as null.
        if (bytesData == null || bytesData.Length <= 0)
        {
            return null;
        }
        return bytesData;
    }
    /// <summary>
    /// Clip转Byte[]
    /// </summary>
    /// <param name="clip"></param>
    /// <returns></returns>
    public static byte[] EncodeToWAV(AudioClip clip)
    {
        byte[] bytesData = null;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            int headerSize = 44;
            // Reserves 44 zeroed header bytes, appends the PCM data, then rewinds and overwrites
            // the header in place, so the RIFF size below covers the whole buffer. The clip must
            // be non-null with samples, because clipdata is used without a null check.
            memoryStream.Write(new byte[headerSize], 0, headerSize);
            byte[] clipdata = GetClipData(clip);
            memoryStream.Write(clipdata, 0, clipdata.Length);
            memoryStream.Seek(0, SeekOrigin.Begin);
            byte[] riff = Encoding.UTF8.GetBytes("RIFF");
            memoryStream.Write(riff, 0, 4);
            // value is a long, so the array has 8 bytes and only the first four are written.
            long value = memoryStream.Length - 8;
            byte[] chunkSize = BitConverter.GetBytes(value);
            memoryStream.Write(chunkSize, 0, 4);
            byte[] wave = Encoding.UTF8.GetBytes("WAVE");
            memoryStream.Write(wave, 0, 4);
            byte[] fmt = Encoding.UTF8.GetBytes("fmt ");
            memoryStream.Write(fmt, 0, 4);
            byte[] subChunk1 = BitConverter.GetBytes(16);
            memoryStream.Write(subChunk1, 0, 4);
            UInt16 audioFormat = 1;
            byte[] audioFormatArr = BitConverter.GetBytes(audioFormat);
            memoryStream.Write(audioFormatArr, 0, 2);
            byte[] numChannels = BitConverter.GetBytes(clip.channels);
            memoryStream.Write(numChannels, 0, 2);
            byte[] sampleRate = BitConverter.GetBytes(clip.frequency);
            memoryStream.Write(sampleRate, 0, 4);
            byte[] byteRate = BitConverter.GetBytes(clip.frequency * clip.channels * 2);
            //Sample Rate * Bits Per Sample Channels / 8    例如44100hz的CD音频，双通道、16位增量调制：44100 * 16 * 2 / 8
            memoryStream.Write(byteRate, 0, 4);
            UInt16 blockAlign = (ushort)(clip.channels * 2);
            memoryStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);
            UInt16 bitsPerSample = 16;
            byte[] bitsPerSampleArr = BitConverter.GetBytes(bitsPerSample);
            memoryStream.Write(bitsPerSampleArr, 0, 2);
            byte[] dataString = Encoding.UTF8.GetBytes("data");
            memoryStream.Write(dataString, 0, 4);
            byte[] subChunk2 = BitConverter.GetBytes(clip.samples * clip.channels * 2);
            memoryStream.Write(subChunk2, 0, 4);
            // ToArray copies the whole buffer regardless of the current position, which sits at
            // byte 44 after the header rewrite.
            bytesData = memoryStream.ToArray();
        }
        return bytesData;
    }

    /// <summary>
    /// The body's MD5 is Base64-encoded, and that text is hashed and Base64-encoded again. The
    /// string to sign joins method, accept, this double digest, content type and date with
    /// newlines. Its HMAC-SHA1 under AccessKeySecret, in Base64, follows "Dataplus" and AccessKeyID
    /// in the Authorization header, and the date header must carry the same signed string.
    /// </summary>
    IEnumerator UploadAli(byte[] body)
    {
        ListenBtn.interactable = false;
        TimeText.text = "识别中...";
        // The time is converted to UTC first because the "r" RFC1123 pattern labels the time as
        // GMT without converting it.
        string date = System.DateTime.Now.ToUniversalTime().ToString("r");
        int Lenght = body.Length;
        Debug.Log(body.Length);
        string method = "POST";
        string accept = "application/json";
        string content_type = "audio/wav;samplerate=16000";
        string bodyMd5 = MD5Base64(body);
        string bodyMd5OfMd5 = MD5Base64(Encoding.UTF8.GetBytes(bodyMd5));
        string stringToSign = method + "\n" + accept + "\n" + bodyMd5OfMd5 + "\n" + content_type + "\n" + date;
        string signature = HMACSha1(stringToSign, AccessKeySecret);
        WWWForm message = new WWWForm();
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", "Dataplus" + " " + AccessKeyID + ":" + signature);
        headers.Add("accept", accept);
        headers.Add("content-type", content_type);
        headers.Add("date", date);
        headers.Add("Content-Lenght", Lenght.ToString());
        // Supplying a body makes WWW send a POST with these headers.
        WWW post = new WWW(Url, body, headers);
        yield return post;
        if (string.IsNullOrEmpty(post.error))
        {
            ASRResult result = JsonUtility.FromJson<ASRResult>(post.text);
            // Text is applied only when error_code is empty and a target field exists; onEndEdit
            // is invoked so listeners react as if the user had typed it, and an empty result shows
            // a notice instead.
            if (string.IsNullOrEmpty(result.error_code) && ResultInputField != null)
            {
                if(result.result != string.Empty)
                {
                    ResultInputField.text = result.result;
                    if(ResultInputField.onEndEdit!=null)
                    {
                        ResultInputField.onEndEdit.Invoke(result.result);
                    }
                }
                else
                {
                    UguiNoticeBox.Show("很抱歉，我听不到你在说什么");
                }

            }
            Debug.Log(post.text);
        }
        else
        {
            UguiMessageBox.Show("提示", "识别失败，请重试");
        }
        // This UI reset runs after both the success and the error path.
        TimeText.text = string.Empty;
        ListenBtn.transform.Find("Text").GetComponent<Text>().text = "按下说话";
        ListenBtn.interactable = true;
    }

    IEnumerator BaiduAI(byte[] body)
    {
        // Builds a JSON request by string concatenation with the Base64 speech, its byte length
        // and the device id, posts it to a fixed endpoint, and only logs the response or the
        // error.
        string speech = Convert.ToBase64String(body);
        string json = "{\"format\":\"pcm\",\"rate\":16000,\"dev_pid\":1536,\"channel\":1,\"token\":YOUR_BAIDU_ACCESS_TOKEN,\"cuid\":" + GlobalClass.GetDeviceId() + ",\"len\":" + body.Length + ",\"speech\":" + speech + ", }";
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("content-type", "application/json");
        WWW post = new WWW("https://vop.baidu.com/server_api", Encoding.UTF8.GetBytes(json), headers);
        yield return post;
        if (string.IsNullOrEmpty(post.error))
        {
            Debug.Log(post.text);
        }
        else
        {
            Debug.Log(post.error);
        }
    }


    public static string MD5Base64(byte[] EncryptByte)
    {
        // Returns the 16-byte MD5 digest as a 24-character Base64 string.
        MD5 m = new MD5CryptoServiceProvider();//把byte[]转换为MD5
        return Convert.ToBase64String(m.ComputeHash(EncryptByte));
    }

    //HmacSha1加密 
    public static string HMACSha1(string data, string key)
    {
        // Key and data are both UTF-8 encoded; the 20-byte digest becomes a 28-character Base64
        // string.
        HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key));
        byte[] sourceBytes = Encoding.UTF8.GetBytes(data);
        byte[] hashBytes = hmac.ComputeHash(sourceBytes);
        return Convert.ToBase64String(hashBytes);
    }
    public void Close()
    {
        // The whole canvas object is destroyed only after the slide-out tween completes.
        Box.DOAnchorPosY(-100, 0.3f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        }
        );
    }
}

/// <summary>
/// Public fields let JsonUtility.FromJson fill them by matching JSON key names; UploadAli treats an
/// empty error_code as success.
/// </summary>
public class ASRResult
{
    public string request_id;
    public string result;
    public string status;
    public string error_code;
    public string error_message;
}
