/*
 * Appends one line per call to a log file under the persistent data path, creating the folder and
 * file on first use.
 */
using System.IO;
using UnityEngine;
 
public class WriteDebug : MonoBehaviour
{
    public static void WriteLog(string text)
    {
        string filestr = GlobalClass.persistentDataPath + "/Files/PZBVRLog.txt";
        
        if (!Directory.Exists(GlobalClass.persistentDataPath + "/Files"))
        {
            Directory.CreateDirectory(GlobalClass.persistentDataPath + "/Files");
        }

        if (!File.Exists(filestr))
        {
            //如果文件不存在，则创建该文件
            File.WriteAllText(filestr, "Log");
        }

        // Append mode keeps earlier lines; a new file begins with the text "Log".
        using (StreamWriter streamWriter = new StreamWriter(filestr, true))
        {
            streamWriter.WriteLine(text);
        }
    }
}
