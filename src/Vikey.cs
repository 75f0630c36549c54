/*
 * Wraps the native ViKey library for a USB key. The DllImport declarations expose calls to find
 * keys, read the hardware id, log in, read data, read the software id and run 3DES decryption, and
 * the methods here test each result against VIKEY_SUCCESS (0). FindVikeys reads the hardware id of
 * the first key (index 0) after enumeration. GetVikey checks that the first key still reports a
 * previously recorded id. ValidationVikey checks, in order, the id match, user login, software id,
 * stored ciphertext read, on-key decryption and a comparison with expected content. It stops at
 * the first failure and puts a message in Message.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using System.Text;

public class Vikey : UnityEngine.MonoBehaviour
{


    /*function declare*/

    [DllImport("ViKey", EntryPoint = "VikeyFind")]              //初始化
    public static extern uint VikeyFind(ref uint pdwCount);

    /// <summary>
    /// Index selects among the enumerated keys; every call in this class passes 0, the first key.
    /// </summary>
    [DllImport("ViKey", EntryPoint = "VikeyGetHID")]            //获得魏氏锁颗粒ID
    public static extern uint VikeyGetHID(ushort Index, ref uint pdwHID);
    [DllImport("ViKey", EntryPoint = "VikeyGetType")]           //获得魏氏锁颗粒型号
    public static extern uint VikeyGetType(ushort Index, ref uint pType);

    [DllImport("ViKey", EntryPoint = "VikeyUserLogin")]         //用户登陆
    public static extern uint VikeyUserLogin(ushort Index, byte[] pUserPassword);
    [DllImport("ViKey", EntryPoint = "VikeyLogoff")]            //退出登陆
    public static extern uint VikeyLogoff(ushort Index);


    /// <summary>
    /// Reads pBufferLength bytes starting at pStartAddress into pBuffer, which has to be at least
    /// that long.
    /// </summary>
    [DllImport("ViKey", EntryPoint = "VikeyReadData")]          //读一段EEPROM数据
    public static extern uint VikeyReadData(ushort Index, ushort pStartAddress, ushort pBufferLength, byte[] pBuffer);
    [DllImport("ViKey", EntryPoint = "VikeyGetSoftIDString")]  //获取加密软件ID
    public static extern uint VikeyGetSoftIDString(ushort Index, byte[] SoftIDString);
    /// <summary>
    /// Decrypts length bytes of pText on the key into pResult; ValidationVikey passes 24 with a
    /// 24-byte result buffer.
    /// </summary>
    [DllImport("ViKey", EntryPoint = "Vikey3DesDecrypt")]       //3des解密
    public static extern uint Vikey3DesDecrypt(ushort Index, ushort length, byte[] pText, byte[] pResult);




    /* error code*/
    private const long VIKEY_SUCCESS = 0;                    // success                       				
    private const long VIKEY_ERROR_NO_VIKEY = 0x80000001;    // can't find any valid VIKEY  			
    private const long VIKEY_ERROR_INVALID_PASSWORD = 0x80000002;    // invalid password             		
    private const long VIKEY_ERROR_NEED_FIND = 0x80000003;    // have to find the VIKEYs   			
    private const long VIKEY_ERROR_INVALID_INDEX = 0x80000004;    // invalid index                		
    private const long VIKEY_ERROR_INVALID_VALUE = 0x80000005;    // invalid value                		
    private const long VIKEY_ERROR_INVALID_KEY = 0x80000006;    // invalid key                  		
    private const long VIKEY_ERROR_GET_VALUE = 0x80000007;    // get value in VIKEY was failed		
    private const long VIKEY_ERROR_SET_VALUE = 0x80000008;    // set value in VIKEY was failed		
    private const long VIKEY_ERROR_NO_CHANCE = 0x80000009;    // no chance to get the authority         
    private const long VIKEY_ERROR_NO_TAUTHORITY = 0x8000000A;    // no authority to access			    
    private const long VIKEY_ERROR_INVALID_ADDR_OR_SIZE = 0x8000000B;    // invalid address or size       			
    private const long VIKEY_ERROR_RANDOM = 0x8000000C;    // error occurs while create a random number
    private const long VIKEY_ERROR_SEED = 0x8000000D;    // error occurs while write the seed   		
    private const long VIKEY_ERROR_CONNECTION = 0x8000000E;    // error occurs while negotiate with VIKEYs
    private const long VIKEY_ERROR_CALCULATE = 0x8000000F;    // error occurs while calculate         	
    private const long VIKEY_ERROR_MODULE = 0x80000010;    // error occurs while check  
    private const long VIKEY_ERROR_GENERATE_NEW_PASSWORD = 0x80000011;    // error occurs while generate new password
    private const long VIKEY_ERROR_ENCRYPT_FAILED = 0x80000012;    // error occurs while calculate         	
    private const long VIKEY_ERROR_DECRYPT_FAILED = 0x80000013;    // error occurs while calculate         	
    private const long VIKEY_ERROR_ALREADY_LOCKED = 0x80000014;    // vikey is locked,can't unlock
    private const long VIKEY_ERROR_UNKNOWN_COMMAND = 0x80000015;    // Command type can't resolve

    private const long VIKEY_ERROR_UNKNOWN_ERROR = 0xFFFFFFFF;    // unknown error               			



    /*type*/
    private const uint ViKeyAPP = 0;       //app普通锁颗粒 
    private const uint ViKeySTD = 1;       //出厂识别版颗粒 
    private const uint ViKeyNET = 2;       //网络版颗粒 
    private const uint ViKeyPRO = 3;       //app专业版颗粒 
    private const uint ViKeyWEB = 4;       //WEB版 
    private const uint ViKeyTIME = 5;      //时间加密锁
    
    /// <summary>
    /// 将byte数组转为16进制String
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    private static string ToHexString(byte[] bytes, int length)
    {
        // Formats the first length bytes as two uppercase hex digits each, e.g. {0x0A, 0xFF} with
        // length 2 gives "0AFF"; a null array gives an empty string.
        string hexString = string.Empty;
        if (bytes != null)
        {
            StringBuilder strB = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                strB.Append(bytes[i].ToString("X2"));
            }
            hexString = strB.ToString();
        }
        return hexString;
    }

    /// <summary>
    /// 字符串转byte
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private static byte[] ToByte(string str)
    {
        Debug.Log(str);
        // ASCII encoding gives one byte per character; characters outside ASCII become '?'.
        ASCIIEncoding ascii = new ASCIIEncoding();
        byte[] byteArray = ascii.GetBytes(str);

        return byteArray;
    }


    /// <summary>
    /// 获取电脑上第一个加密锁的Id
    /// </summary>
    /// <returns></returns>
    public static string FindVikeys()
    {
        uint result;
        uint devices_count = 0;
        result = VikeyFind(ref devices_count);
        // Any failure, including having no key attached, returns an empty string, which callers
        // read as "no key".
        if (result != VIKEY_SUCCESS)
        {
            return string.Empty;
        }


        uint HID = 0;
        result = VikeyGetHID(0, ref HID);
        if (result != VIKEY_SUCCESS)
        {
            return string.Empty;
        }
        // The id is the decimal text of the uint, e.g. 305419896, so stored ids must be in that
        // form; GetVikey and ValidationVikey compare the same way.
        return HID.ToString();

    }

    /// <summary>
    /// True only when enumeration and the id read both succeed and the first key's decimal id
    /// equals OldHID; MonitorVikeyer's thread runs this check once a second.
    /// </summary>
    public static bool GetVikey( string OldHID)
    {
        uint result;
        uint devices_count = 0;
        result = VikeyFind(ref devices_count);
        if (result != VIKEY_SUCCESS)
        {
            return false;
        }
        uint HID = 0;
        result = VikeyGetHID(0, ref HID);
        if (result != VIKEY_SUCCESS)
        {
            return false;
        }
        else if (HID.ToString() == OldHID)
        {
            return true;
        }
        else
        {
            return false;

        }
        
    }

    /// <summary>
    /// 验证加密锁
    /// </summary>
    /// <param name="OldHID">之前记录的ID</param>
    /// <param name="Message">提示信息</param>
    /// <returns></returns>
    public static bool ValidationVikey(string OldHID, string UserPassword, string Content, string AppID, ref string Message)
    {
        uint result;
        uint HID = 0;
        // Each failed step sets Message and returns false; on success Message is left as the
        // caller passed it.
        result = VikeyGetHID(0, ref HID);
        if (result != VIKEY_SUCCESS)
        {
            Message = "获取第一个加密狗id失败";
            return false;
        }
        else if (HID.ToString() == OldHID)
        {
            //用户登陆
            result = VikeyUserLogin(0, System.Text.Encoding.Default.GetBytes(UserPassword));
            if (result != VIKEY_SUCCESS)
            {
                Message = "加密狗登陆失败";
                 return false;
            }

            //获取软件Id
            byte[] SoftIDString = new byte[8];
            result = VikeyGetSoftIDString(0, SoftIDString);
            if (result != VIKEY_SUCCESS)
            {
                Message = "读取软件ID失败";
                return false;
            }
            
            string SoftIDStringMYVik = System.Text.Encoding.ASCII.GetString(SoftIDString);
            
            if (SoftIDStringMYVik != AppID)
            {
                Message = "软件ID验证失败";
                return false;
            }

            //软件Id验证成功读取加密内容
            ushort pBufferLength_r = 48;
            // The 48 bytes are treated as ASCII hex text; VikeyHelper.GetBytes turns 48 hex
            // characters into 24 binary bytes, which matches the 24-byte length passed to the
            // decrypt call.
            SoftIDString = new byte[48];
            //从地址0开始读取48位密文
            ushort pStartAddress_r = 0;
            result = VikeyReadData(0, pStartAddress_r, pBufferLength_r, SoftIDString);
            if (result != VIKEY_SUCCESS)
            {
                Message = "读取加密狗数据失败";
                return false;
            }
            string DecStr = System.Text.Encoding.ASCII.GetString(SoftIDString);

            byte[] byteIDString = new byte[24];
            SoftIDString = VikeyHelper.GetBytes(DecStr);
            //解密
            result = Vikey3DesDecrypt(0,24, SoftIDString, byteIDString);
            if (result != VIKEY_SUCCESS)
            {
                Message = "解密加密狗内容失败";
                return false;
            }
            // All 24 decrypted bytes are decoded, trailing zero bytes included, and compared with
            // Content by exact ordinal equality.
            string Decrypt3DesString = System.Text.Encoding.UTF8.GetString(byteIDString);

            if (Content.Equals(Decrypt3DesString))
            {
                return true;
            }
            else
            {
                Message = "加密狗内容验证失败";
                return false;
            }

        }
        else
        {
            Message = "第一个加密狗Id和之前获取的不匹配";
            return false;
        }
    }


}
