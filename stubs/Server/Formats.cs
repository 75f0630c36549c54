// Wire formats the protocol fixes: the DES-hex scheme, MD5 hex, and the BinaryFormatter files.
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

static class Fmt
{
    // DES-CBC, PKCS7, Key = IV = ASCII key (8 chars); UTF-8 text; upper-case hex.
    public static string DesEnc(string plain, string key)
    {
        using var d = DES.Create(); var k = Encoding.ASCII.GetBytes(key);
        d.Key = k;
        return Convert.ToHexString(d.EncryptCbc(Encoding.UTF8.GetBytes(plain), k, PaddingMode.PKCS7));
    }

    public static string DesDec(string hex, string key)
    {
        using var d = DES.Create(); var k = Encoding.ASCII.GetBytes(key);
        d.Key = k;
        return Encoding.UTF8.GetString(d.DecryptCbc(Convert.FromHexString(hex.Trim()), k, PaddingMode.PKCS7));
    }

    // The app's MD5Encrypt: lower-case hex of the ASCII bytes.
    public static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.ASCII.GetBytes(s)));
    public static string Md5(byte[] b) => Convert.ToHexStringLower(MD5.HashData(b));

    public static byte[] Serialize(object o)
    {
#pragma warning disable SYSLIB0011
        using var ms = new MemoryStream();
        new BinaryFormatter().Serialize(ms, o);
#pragma warning restore SYSLIB0011
        return ms.ToArray();
    }
}

// The lamp (.bluecs) and floor-plan (.hx) shapes, built at run time in an assembly named Assembly-CSharp,
// so that BinaryFormatter records that assembly and the plain global type names, as the app's build does.
static class AppTypes
{
    static readonly ModuleBuilder M = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Assembly-CSharp"), AssemblyBuilderAccess.Run)
        .DefineDynamicModule("Assembly-CSharp");
    public static readonly Type Plan = Struct("LightPlanInformation", ("PlanName", typeof(string)), ("PlanDetails", typeof(string)), ("PlanImage", typeof(byte[])));
    public static readonly Type Point = Struct("HXFPointInformation", ("Position", typeof(string)), ("Name", typeof(string)), ("Text", typeof(string)));
    public static readonly Type SaveFiles = Struct("MySaveFiles", ("Image", typeof(byte[])), ("Plans", typeof(List<>).MakeGenericType(Plan)));
    public static readonly Type HXFile = Struct("HXFile", ("HXImage", typeof(byte[])), ("HXSize", typeof(string)), ("Points", typeof(List<>).MakeGenericType(Point)));

    static Type Struct(string name, params (string, Type)[] fields)
    {
        var tb = M.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout | TypeAttributes.Serializable, typeof(ValueType));
        foreach (var (n, t) in fields) tb.DefineField(n, t, FieldAttributes.Public);
        return tb.CreateType();
    }

    // new t { name = value, ... } (boxed)
    public static object New(Type t, params (string, object)[] values)
    {
        var o = Activator.CreateInstance(t);
        foreach (var (n, v) in values) t.GetField(n).SetValue(o, v);
        return o;
    }

    public static object List(Type item, IEnumerable<object> items)
    {
        var l = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
        foreach (var i in items) l.Add(i);
        return l;
    }
}
