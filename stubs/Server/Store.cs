// The server's store: SQLite tables (values always as parameters) plus the served file tree under
// <data>/files, both made from the seed folder on first start.
using System.Xml.Linq;
using Microsoft.Data.Sqlite;

static class Db
{
    static string conn;
    static readonly object Gate = new();

    public static void Open(string file) => conn = new SqliteConnectionStringBuilder { DataSource = file }.ToString();

    static SqliteCommand Cmd(SqliteConnection c, string sql, object[] ps)
    {
        var cmd = c.CreateCommand(); cmd.CommandText = sql;
        for (int i = 0; i < ps.Length; i++) cmd.Parameters.AddWithValue("@p" + i, ps[i] ?? DBNull.Value);
        return cmd;
    }

    public static int Exec(string sql, params object[] ps)
    {
        lock (Gate) { using var c = new SqliteConnection(conn); c.Open(); return Cmd(c, sql, ps).ExecuteNonQuery(); }
    }

    public static object Scalar(string sql, params object[] ps)
    {
        lock (Gate) { using var c = new SqliteConnection(conn); c.Open(); return Cmd(c, sql, ps).ExecuteScalar(); }
    }

    public static List<Dictionary<string, string>> Rows(string sql, params object[] ps)
    {
        lock (Gate)
        {
            using var c = new SqliteConnection(conn); c.Open();
            using var r = Cmd(c, sql, ps).ExecuteReader();
            var list = new List<Dictionary<string, string>>();
            while (r.Read())
            {
                var d = new Dictionary<string, string>();
                for (int i = 0; i < r.FieldCount; i++) d[r.GetName(i)] = r.IsDBNull(i) ? "" : Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                list.Add(d);
            }
            return list;
        }
    }

    public static Dictionary<string, string> Row(string sql, params object[] ps) => Rows(sql, ps).FirstOrDefault();

    public const string Schema = @"
CREATE TABLE IF NOT EXISTS account(name TEXT PRIMARY KEY, pwd TEXT, nickname TEXT, tel TEXT, cc TEXT, sex TEXT, role TEXT,
  brand TEXT, exptime TEXT, perms TEXT, vip TEXT, devid TEXT, advid TEXT, invite TEXT, pver INTEGER, created TEXT);
CREATE TABLE IF NOT EXISTS sms(id TEXT PRIMARY KEY, target TEXT, code TEXT, created TEXT, used INTEGER);
CREATE TABLE IF NOT EXISTS captcha(caller TEXT PRIMARY KEY, digits TEXT, created TEXT);
CREATE TABLE IF NOT EXISTS clicks(scene TEXT PRIMARY KEY, n INTEGER);
CREATE TABLE IF NOT EXISTS visit(id INTEGER PRIMARY KEY AUTOINCREMENT, user TEXT, scene TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS pclick(id INTEGER PRIMARY KEY AUTOINCREMENT, user TEXT, visit TEXT, product TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS uproduct(id INTEGER PRIMARY KEY AUTOINCREMENT, cid TEXT, user TEXT, title TEXT, file TEXT, thumb TEXT, size TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS ufav(user TEXT, pro TEXT, brand TEXT, PRIMARY KEY(user, pro));
CREATE TABLE IF NOT EXISTS sfav(user TEXT, pid TEXT, PRIMARY KEY(user, pid));
CREATE TABLE IF NOT EXISTS cart(id INTEGER PRIMARY KEY AUTOINCREMENT, user TEXT, pid TEXT, price TEXT, contemt TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS customer(id INTEGER PRIMARY KEY AUTOINCREMENT, user TEXT, name TEXT, phone TEXT, address TEXT);
CREATE TABLE IF NOT EXISTS orders(id INTEGER PRIMARY KEY AUTOINCREMENT, no TEXT, user TEXT, type TEXT, pro TEXT, shopping TEXT,
  shipping TEXT, other TEXT, remaks TEXT, sname TEXT, saddress TEXT, stel TEXT, total TEXT, paid TEXT, state TEXT, time TEXT, post TEXT);
CREATE TABLE IF NOT EXISTS addr(token TEXT PRIMARY KEY, user TEXT, uuid TEXT, name TEXT, tel TEXT, address TEXT, rem TEXT, ready INTEGER);
CREATE TABLE IF NOT EXISTS feedback(id INTEGER PRIMARY KEY AUTOINCREMENT, user TEXT, title TEXT, content TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS vr(id INTEGER PRIMARY KEY AUTOINCREMENT, user TEXT, brand TEXT, scene TEXT, time TEXT);";
}

static class Store
{
    public static string Dir, Files;
    public static XElement Seed, Menu, Content;
    public static string Brand, BrandName;
    public static List<XElement> Scenes;

    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    public static string X(XElement e) => e.ToString(SaveOptions.DisableFormatting);

    public static void Init(string seedDir, string dataDir)
    {
        Dir = dataDir; Files = Path.Combine(dataDir, "files");
        var db = Path.Combine(dataDir, "store.db");
        bool fresh = !File.Exists(db);
        if (fresh) CopyTree(seedDir, dataDir);
        Seed = XElement.Load(Path.Combine(dataDir, "seed.xml"));
        Brand = (string)Seed.Attribute("brand"); BrandName = (string)Seed.Attribute("brandname");
        Scenes = Seed.Elements("scene").ToList();
        if (fresh) MakeFiles();
        Menu = XElement.Load(BrandFile("xml/products_menu.xml"));
        Content = XElement.Load(BrandFile("xml/products_content.xml"));
        Db.Open(db);
        Db.Exec(Db.Schema);
        if (fresh)
            foreach (var a in Seed.Elements("account"))
                CreateAccount((string)a.Attribute("name"), (string)a.Attribute("password"), (string)a.Attribute("role"),
                    (string)a.Attribute("nickname"), (string)a.Attribute("tel"), (string)a.Attribute("coutrycode"), (string)a.Attribute("sex"), "");
    }

    public static string BrandFile(string rel) => Path.Combine(Files, Brand, rel);

    static void CopyTree(string from, string to)
    {
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var t = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(t));
            File.Copy(f, t, true);
        }
    }

    // Files made from seed.xml: the printer list, lamp files with their plans, floor plans and layout.xml.
    static void MakeFiles()
    {
        var bt = new XElement("note", Seed.Elements("printer").Select(p => new XElement("xml", new XAttribute("name", (string)p.Attribute("name")))));
        File.WriteAllText(BrandFile("xml/BlueTooth.xml"), Fmt.DesEnc(X(bt), Fmt.Md5(Brand)[..8]));
        foreach (var l in Seed.Elements("lamp"))
        {
            var f = AppTypes.New(AppTypes.SaveFiles, ("Image", File.ReadAllBytes(Path.Combine(Dir, "src", (string)l.Attribute("image")))),
                ("Plans", AppTypes.List(AppTypes.Plan, l.Elements("plan").Select(p => AppTypes.New(AppTypes.Plan, ("PlanName", (string)p.Attribute("name")),
                    ("PlanDetails", X(new XElement("note", p.Elements()))), ("PlanImage", Array.Empty<byte>()))))));
            File.WriteAllBytes(BrandFile("uploadfile/" + (string)l.Attribute("file")), Fmt.Serialize(f));
        }
        var layout = new XElement("note");
        foreach (var s in Scenes.Where(s => (string)s.Attribute("layout") == "1"))
        {
            var title = (string)s.Attribute("title");
            var hx = AppTypes.New(AppTypes.HXFile, ("HXImage", File.ReadAllBytes(Path.Combine(Files, "scene", title + "big.jpg"))),
                ("HXSize", (string)s.Attribute("size")),
                ("Points", AppTypes.List(AppTypes.Point, s.Elements("point").Select(p => AppTypes.New(AppTypes.Point,
                    ("Position", (string)p.Attribute("position")), ("Name", (string)p.Attribute("name")), ("Text", (string)p.Attribute("text")))))));
            File.WriteAllBytes(Path.Combine(Files, "scene", title + ".hx"), Fmt.Serialize(hx));
            layout.Add(new XElement("xml", new XAttribute("id", (string)s.Attribute("id")),
                s.Elements("point").Select(p => new XElement("xml", new XAttribute("title", (string)p.Attribute("text")), new XAttribute("scene", (string)p.Attribute("scene"))))));
        }
        File.WriteAllText(BrandFile("xml/layout.xml"), X(layout));
    }

    // Every account starts with expiry = its creation moment, permissions 0000000 and no VIP flag.
    public static void CreateAccount(string name, string pwd, string role, string nick, string tel, string cc, string sex, string invite)
    {
        var now = Now();
        Db.Exec("INSERT INTO account(name,pwd,nickname,tel,cc,sex,role,brand,exptime,perms,vip,devid,advid,invite,pver,created) " +
                "VALUES(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,'0000000','0','','',@p9,1,@p8)",
                name, Fmt.Md5(pwd), nick ?? "", tel ?? "", cc ?? "", sex ?? "", role, Brand, now, invite ?? "");
        WriteUserContent(name);
    }

    public static string UserDir(string user)
    {
        var d = Path.Combine(Files, "user", user); Directory.CreateDirectory(d); return d;
    }

    // user/<user>/products_content.xml, rewritten from the uproduct rows on every change.
    public static void WriteUserContent(string user)
    {
        var ver = Db.Scalar("SELECT pver FROM account WHERE name=@p0", user);
        var note = new XElement("note", new XAttribute("version", Convert.ToString(ver)),
            Db.Rows("SELECT * FROM uproduct WHERE user=@p0 ORDER BY id", user).Select(r => new XElement("xml",
                new XAttribute("src", r["thumb"]), new XAttribute("file", r["file"]), new XAttribute("bigthumb", ""),
                new XAttribute("price", ""), new XAttribute("content", ""), new XAttribute("parentid", "u" + user),
                new XAttribute("cid", r["cid"]), new XAttribute("title", r["title"]), new XAttribute("ptitle", "自定义产品"),
                new XAttribute("size", r["size"]), new XAttribute("puthumb", r["file"]))));
        File.WriteAllText(Path.Combine(UserDir(user), "products_content.xml"), X(note));
    }

    public static Dictionary<string, string> Account(string nameOrTel)
    {
        var n = (nameOrTel ?? "").Trim().ToLowerInvariant();
        if (n == "") return null;
        return Db.Row("SELECT * FROM account WHERE name=@p0", n) ?? Db.Row("SELECT * FROM account WHERE tel=@p0 ORDER BY created LIMIT 1", n);
    }

    public static XElement Scene(string id) => Scenes.FirstOrDefault(s => (string)s.Attribute("id") == id);
    public static XElement Product(string cid) => Content.Elements().FirstOrDefault(p => (string)p.Attribute("cid") == cid);
}
