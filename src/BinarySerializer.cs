/*
 * Converts objects to and from byte arrays with BinaryFormatter over an in-memory stream.
 * LightPlanInformation is marked serializable so plan name, details and image bytes can pass
 * through it.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using UnityEngine;
[System.Serializable]
public struct LightPlanInformation
{
    public string PlanName;
    public string PlanDetails;
    public byte[] PlanImage;

    public LightPlanInformation(string name,string details, byte[] image)
    {
        PlanName = name;
        PlanDetails = details;
        // A null image becomes an empty array, so PlanImage is never null after this constructor.
        PlanImage = new byte[0];
        if (image != null)
        {
            PlanImage = image;
        }
    }
}

public class PressData
{
    //序列化
    public static byte[] Serialization<T>(T temp)
    {
        byte[] bytes = null;
        BinaryFormatter serializer = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        serializer.Serialize(ms, temp);
        bytes = ms.ToArray();
        ms.Close();
        ms.Dispose();
        return bytes;
    }
    //反序列化
    public static T DescSerialization<T>(byte[] temp)
    {
        MemoryStream ms = new MemoryStream(temp);
        ms.Position = 0;


        T plan;
        BinaryFormatter serializer = new BinaryFormatter();
        // The cast throws if the bytes hold a type other than T.
        plan = (T)serializer.Deserialize(ms);
        ms.Close();
        ms.Dispose();
        return plan;
     }
}
