// Every route the app reaches (shared/API.md), each answer computed from the store.
using System.Globalization;
using System.Text;
using System.Xml.Linq;

sealed class F
{
    public IFormCollection Form; public string Base;
    public string this[string k] => Form.TryGetValue(k, out var v) ? v.ToString() : "";
    public bool Has(string k) => Form.ContainsKey(k);
    public byte[] Bytes(string k)
    {
        var f = Form.Files.GetFile(k); if (f == null) return null;
        using var ms = new MemoryStream(); f.CopyTo(ms); return ms.ToArray();
    }
    public string FileName(string k) => Form.Files.GetFile(k)?.FileName ?? "";
}

static class Api
{
    public static string PostKey, PayKey, AppVersion;
    record Entry(string Title, string Url, string Path);

    static IResult T(string s) => Results.Content(s, "text/plain; charset=utf-8");
    static IResult Xml(XElement e) => Results.Content(Store.X(e), "text/xml; charset=utf-8");
    static IResult Html(string title, string body) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{Esc(title)}</title></head><body>{body}</body></html>",
        "text/html; charset=utf-8");
    static string Esc(string s) => System.Net.WebUtility.HtmlEncode(s);
    static XElement E(string name, params object[] kv)
    {
        var e = new XElement(name);
        for (int i = 0; i + 1 < kv.Length; i += 2) e.SetAttributeValue((string)kv[i], kv[i + 1]?.ToString() ?? "");
        return e;
    }
    static string A(XElement e, string n) => (string)e?.Attribute(n) ?? "";
    static string Clean(string s) => (s ?? "").Replace("*", "").Trim();
    static string NewId() => Guid.NewGuid().ToString("N")[..16];
    static string Digits(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => (char)('0' + Random.Shared.Next(10))));
    static bool Num(string s, out double v) =>
        double.TryParse((s ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    static string N(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    static string Url(string b, string rel) => b + "/" + string.Join("/", rel.Split('/').Select(Uri.EscapeDataString));
    static string FacePath(string user) => Path.Combine(Store.Dir, "face", user + ".img");
    static string Up(params string[] p) => Path.Combine(new[] { Store.Dir, "up" }.Concat(p).ToArray());

    static async Task<F> Read(HttpRequest r) => new F
    {
        Form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty,
        Base = "http://" + r.Host.Value
    };

    static IResult File(string root, string rel)
    {
        var full = Path.GetFullPath(Path.Combine(root, rel ?? ""));
        if (!full.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) || !System.IO.File.Exists(full)) return Results.NotFound();
        var mime = Path.GetExtension(full).ToLowerInvariant() switch
        {
            ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".xml" => "text/xml; charset=utf-8",
            ".html" => "text/html; charset=utf-8", ".apk" => "application/vnd.android.package-archive", _ => "application/octet-stream"
        };
        return Results.Stream(System.IO.File.OpenRead(full), mime); // always 200 with Content-Length; Range is ignored
    }

    public static void Map(WebApplication app)
    {
        app.MapPost("/appDomain/index.php", async (HttpRequest r) => Discovery(await Read(r)));
        app.MapPost("/front", async (HttpRequest r) =>
        {
            var f = await Read(r);
            var a = f["a"];
            if (a == "") return T("");
            if (!Actions.TryGetValue(a, out var h)) return T("-1*未知的操作");
            try { return h(f); }
            catch (Exception e) { Console.Error.WriteLine($"action {a}: {e}"); return T("-1*服务器处理失败"); }
        });
        app.MapGet("/front", async (HttpRequest r) => FrontGet(await Read(r), r.Query));
        app.MapGet("/files/{**path}", (string path) => File(Store.Files, path));
        app.MapGet("/up/{**path}", (string path) => File(Path.Combine(Store.Dir, "up"), path));
        app.MapGet("/app/{file}", (string file) => File(Path.Combine(Store.Dir, "app"), file));
        app.MapGet("/pdb/version/{brand}/{pv}", (HttpRequest r, string brand, string pv) => Version(r, brand, pv));
        app.MapPost("/pay", async (HttpRequest r) => Pay(await Read(r)));
        app.MapGet("/addr/{token}", (string token) => AddressPage(token));
        app.MapPost("/addr/{token}", async (HttpRequest r, string token) => Address(await Read(r), token));
        app.MapGet("/vr/{id}", (string id) => VrPage(id));
        app.MapPost("/recognize", async (HttpRequest r) =>
        {
            await r.Body.CopyToAsync(Stream.Null);
            return Results.Content(StandIns.HeardNothing(), "application/json; charset=utf-8");
        });
    }

    // ---- §2 discovery ----
    static IResult Discovery(F f)
    {
        string[] p;
        try { p = Fmt.DesDec(f["AppName"], PostKey).Split('*'); } catch { return T("-1*应用标识无效"); }
        if (p.Length != 3 || p[1] != "PDB" || !long.TryParse(p[2], out _)) return T("-1*应用标识无效");
        if (p[0] != Store.Brand) return T("-1*没有找到该品牌的服务");
        return T("1*" + Fmt.DesEnc($"{f.Base}*{f.Base}*", Fmt.Md5(p[0])[..8].ToUpperInvariant()));
    }

    // ---- §5 manifest ----
    static List<Entry> ManifestFiles(Dictionary<string, string> acc, string b)
    {
        var list = new List<Entry>();
        string rel(string full) => Path.GetRelativePath(Store.Files, full).Replace('\\', '/');
        void add(string title, string full) => list.Add(new Entry(title, Url(b + "/files", rel(full)), full));
        string[] level(string dir) => Directory.Exists(dir) ? Directory.GetFiles(dir).Order(StringComparer.Ordinal).ToArray() : Array.Empty<string>();
        string user = acc?["name"]; bool staff = acc?["role"] == "5";
        foreach (var f in Directory.GetFiles(Path.Combine(Store.Files, Store.Brand), "*", SearchOption.AllDirectories).Order(StringComparer.Ordinal))
        {
            var r = rel(f);
            if (Path.GetFileName(f) == "zips.xml") continue;
            // role 5 reads product files from user/<user>/
            if (staff && r.StartsWith(Store.Brand + "/uploadfile/")) add($"user/{user}/{r[(Store.Brand.Length + 12)..]}", f);
            else add(r, f);
        }
        foreach (var f in level(Path.Combine(Store.Files, "help"))) add(rel(f), f);
        foreach (var s in Store.Scenes)
        {
            var t = Path.Combine(Store.Files, "scene", A(s, "title") + ".jpg");
            if (System.IO.File.Exists(t)) add(rel(t), t);
        }
        foreach (var f in level(Path.Combine(Store.Files, "BackGround"))) add(rel(f), f);
        if (user != null) foreach (var f in level(Store.UserDir(user))) add(rel(f), f);
        return list;
    }

    static string FileVer(string path) => Fmt.Md5(System.IO.File.ReadAllBytes(path))[..8];

    static XElement Manifest(Dictionary<string, string> acc, string b, bool plans, out long size)
    {
        var files = ManifestFiles(acc, b);
        bool staff = acc?["role"] == "5";
        var vers = files.Select(e => (e, v: FileVer(e.Path))).ToList();
        var h = new StringBuilder();
        foreach (var (e, v) in vers) if (staff || !e.Title.StartsWith("user/")) h.Append(e.Title).Append('=').Append(v).Append(';');
        foreach (var s in Store.Scenes) h.Append(Store.X(s));
        var note = E("note", "version", "B" + Fmt.Md5(Encoding.UTF8.GetBytes(h.ToString()))[..8] + (staff ? "S" : ""));
        foreach (var (e, v) in vers) note.Add(E("xml", "title", e.Title, "url", e.Url, "version", v));
        var clicks = Clicks();
        foreach (var s in Store.Scenes)
        {
            var lay = A(s, "layout"); var t = A(s, "title");
            if (lay == "1" && !plans) continue;
            var fp = lay == "1" ? $"scene/{t}.hx" : $"scene/{t}big.jpg";
            note.Add(E("scene", "id", A(s, "id"), "title", t, "src", $"scene/{t}.jpg", "text", A(s, "text"), "type", A(s, "type"),
                "style", A(s, "style"), "house", A(s, "house"), "url", Url(b + "/files", fp), "filepath", fp,
                "usenum", clicks.GetValueOrDefault(A(s, "id"), "0"), "layout", lay));
        }
        size = files.Sum(e => new FileInfo(e.Path).Length);
        return note;
    }

    static Dictionary<string, string> Clicks() => Db.Rows("SELECT scene, n FROM clicks").ToDictionary(r => r["scene"], r => r["n"]);

    static string LoginReply(Dictionary<string, string> a, string b)
    {
        var dev = NewId();
        Db.Exec("UPDATE account SET devid=@p0 WHERE name=@p1", dev, a["name"]);
        var m = Manifest(a, b, true, out var size);
        var ver = A(m, "version") + (a["role"] != "5" ? a["pver"] : "");
        return string.Join("*", "1", a["brand"], a["nickname"], a["tel"], a["sex"], Store.BrandName, a["exptime"], a["perms"], a["role"],
            ver, dev, (size / 1048576.0).ToString("0.00", CultureInfo.InvariantCulture) + "MB", a["vip"],
            System.IO.File.Exists(FacePath(a["name"])) ? "1" : "0", a["name"]);
    }

    // ---- SMS codes and captchas ----
    static string TelKey(F f) => "tel:" + f["coutrycode"].Trim() + "-" + f["tel"].Trim();

    static bool UseSms(string id, string code, string target)
    {
        var since = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
        return Db.Exec("UPDATE sms SET used=1 WHERE id=@p0 AND code=@p1 AND target=@p2 AND used=0 AND created>=@p3",
            id.Trim(), code.Trim(), target, since) == 1;
    }

    static bool UseLatestSms(string target, string code)
    {
        var since = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
        var r = Db.Row("SELECT id FROM sms WHERE target=@p0 AND code=@p1 AND used=0 AND created>=@p2 ORDER BY created DESC", target, code.Trim(), since);
        return r != null && UseSms(r["id"], code, target);
    }

    static readonly Dictionary<string, Func<F, IResult>> Actions = new()
    {
        // ---- account and session ----
        ["xieyi"] = f => T(Clean(Store.Seed.Element("agreement")?.Value) + "（" + Store.BrandName + "）"),
        ["m_reg"] = f =>
        {
            var name = f["name"].Trim().ToLowerInvariant();
            if (!System.Text.RegularExpressions.Regex.IsMatch(name, "^[a-z0-9_.@-]{2,32}$")) return T("-1*账号只能由2-32位字母、数字或_.@-组成");
            if (Store.Account(name) != null) return T("-1*该账号已被注册");
            if (f["tel"].Trim() == "" || Db.Row("SELECT name FROM account WHERE tel=@p0", f["tel"].Trim()) != null) return T("-1*手机号为空或已被注册");
            if (f["password"].Length < 6) return T("-1*密码不能少于6位");
            if (f["type"] is not ("1" or "4" or "6")) return T("-1*注册类型不正确");
            if (!UseSms(f["VerificationId"], f["VerificationCode"], TelKey(f))) return T("-1*短信验证码错误或已过期");
            var sex = f["xingbie"] is "男" or "女" ? f["xingbie"] : "";
            Store.CreateAccount(name, f["password"], f["type"], Clean(f["nickname"]), Clean(f["tel"]), Clean(f["coutrycode"]), sex, Clean(f["InviteCode"]));
            return T("1*注册成功，请登录");
        },
        ["verify"] = f =>
        {
            string caller;
            if (f.Has("name"))
            {
                var acc = Store.Account(f["name"]);
                if (acc == null) return T("-1*账号不存在");
                caller = "name:" + acc["name"];
            }
            else caller = TelKey(f);
            var digits = Digits(4);
            Db.Exec("INSERT OR REPLACE INTO captcha(caller,digits,created) VALUES(@p0,@p1,@p2)", caller, digits, Store.Now());
            return Results.Bytes(StandIns.Captcha(digits), "image/png");
        },
        ["sendsms"] = f =>
        {
            Dictionary<string, string> acc = null;
            if (f.Has("name") && (acc = Store.Account(f["name"])) == null) return T("-1*账号不存在");
            var caller = acc != null ? "name:" + acc["name"] : TelKey(f);
            var c = Db.Row("SELECT digits FROM captcha WHERE caller=@p0", caller);
            Db.Exec("DELETE FROM captcha WHERE caller=@p0", caller);
            if (c == null || c["digits"] != f["verify"].Trim()) return T("-1*图形验证码错误");
            if (acc == null && f["tel"].Trim() == "") return T("-1*请填写手机号码");
            var id = NewId(); var code = Digits(6);
            Db.Exec("INSERT INTO sms(id,target,code,created,used) VALUES(@p0,@p1,@p2,@p3,0)", id, caller, code, Store.Now());
            StandIns.SendSms(Store.Dir, acc != null ? acc["name"] : f["tel"].Trim(), code);
            return T("1*" + id);
        },
        ["nlogin"] = f =>
        {
            var acc = Store.Account(f["name"]);
            if (acc == null) return T("-1*账号不存在");
            if (f.Has("password")) { if (f["password"].Trim().ToLowerInvariant() != acc["pwd"]) return T("-1*密码错误"); }
            else if (!f.Has("code") || !UseLatestSms("name:" + acc["name"], f["code"])) return T("-1*验证码错误或已过期");
            Db.Exec("UPDATE account SET advid=@p0 WHERE name=@p1", f["advid"], acc["name"]);
            return T(LoginReply(acc, f.Base));
        },
        ["AipFaceSeaImg"] = f =>
        {
            var acc = Store.Account(f["tel"]);
            if (acc == null) return T("2*该手机号没有注册");
            if (!System.IO.File.Exists(FacePath(acc["name"]))) return T("2*该账号没有录入人脸");
            byte[] img;
            try { img = Convert.FromBase64String(f["file"]); } catch { return T("2*图片无法识别"); }
            if (!StandIns.IsImage(img)) return T("2*图片无法识别");
            if (!StandIns.FaceMatch(System.IO.File.ReadAllBytes(FacePath(acc["name"])), img)) return T("2*人脸不匹配");
            return T(LoginReply(acc, f.Base));
        },
        ["sceneuse"] = f =>
        {
            var c = Clicks();
            return Xml(new XElement("note", Store.Scenes.Select(s => E("s", "id", A(s, "id"), "usenum", c.GetValueOrDefault(A(s, "id"), "0")))));
        },
        ["LoginDeviceId"] = f => T(Store.Account(f["username"])?["devid"] ?? ""),
        ["modify"] = f =>
        {
            var acc = Store.Account(f["name"]);
            if (acc == null) return T("-1*账号不存在");
            if (f.Has("oldpassword"))
            {
                if (Fmt.Md5(f["oldpassword"]) != acc["pwd"]) return T("-1*原密码错误");
                if (f["newpassword"].Length < 6) return T("-1*新密码不能少于6位");
                Db.Exec("UPDATE account SET pwd=@p0 WHERE name=@p1", Fmt.Md5(f["newpassword"]), acc["name"]);
                return T("1*密码修改成功，请重新登录");
            }
            if (f.Has("nickname")) Db.Exec("UPDATE account SET nickname=@p0 WHERE name=@p1", Clean(f["nickname"]), acc["name"]);
            if (f.Has("xingbie")) Db.Exec("UPDATE account SET sex=@p0 WHERE name=@p1", Clean(f["xingbie"]), acc["name"]);
            return T("1");
        },
        ["modifypassword"] = f =>
        {
            var acc = Store.Account(f["name"]);
            if (acc == null) return T("-1*账号不存在");
            if (f["newpassword"].Length < 6) return T("-1*新密码不能少于6位");
            if (!UseSms(f["VerificationId"], f["VerificationCode"], "name:" + acc["name"])) return T("-1*短信验证码错误或已过期");
            Db.Exec("UPDATE account SET pwd=@p0 WHERE name=@p1", Fmt.Md5(f["newpassword"]), acc["name"]);
            return T("1*密码已重置，请登录");
        },
        ["modifytel"] = f =>
        {
            var acc = Store.Account(f["name"]);
            if (acc == null) return T("-1*账号不存在");
            var tel = Clean(f["tel"]);
            if (tel == "" || Db.Row("SELECT name FROM account WHERE tel=@p0 AND name<>@p1", tel, acc["name"]) != null) return T("-1*手机号为空或已被使用");
            if (!UseSms(f["VerificationId"], f["VerificationCode"], TelKey(f))) return T("-1*短信验证码错误或已过期");
            Db.Exec("UPDATE account SET tel=@p0, cc=@p1 WHERE name=@p2", tel, Clean(f["coutrycode"]), acc["name"]);
            return T("1*手机号修改成功");
        },
        ["AipFaceAdd"] = f =>
        {
            var acc = Store.Account(f["username"]);
            if (acc == null) return T("-1*账号不存在");
            byte[] img;
            try { img = Convert.FromBase64String(f["file"]); } catch { return T("-1*图片无法识别"); }
            if (!StandIns.IsImage(img)) return T("-1*图片无法识别");
            Directory.CreateDirectory(Path.GetDirectoryName(FacePath(acc["name"])));
            System.IO.File.WriteAllBytes(FacePath(acc["name"]), img);
            return T("1");
        },
        ["AipFaceUinfo"] = f =>
        {
            var acc = Store.Account(f["username"]);
            if (acc == null || !System.IO.File.Exists(FacePath(acc["name"]))) return T("-1*没有录入人脸信息");
            return T("1*" + Convert.ToBase64String(System.IO.File.ReadAllBytes(FacePath(acc["name"]))));
        },
        ["feedback"] = f =>
        {
            if (f["content"].Trim() == "" || Store.Account(f["name"]) == null) return T("-1");
            Db.Exec("INSERT INTO feedback(user,title,content,time) VALUES(@p0,@p1,@p2,@p3)", f["name"].Trim().ToLowerInvariant(), f["title"], f["content"], Store.Now());
            return T("1");
        },

        // ---- resource sync, scenes, statistics ----
        ["rlistxml2"] = f =>
        {
            if (f["brandid"] != Store.Brand) return Xml(E("note", "version", ""));
            return Xml(Manifest(Store.Account(f["username"]), f.Base, f["layout"] == "1", out _));
        },
        ["openscenenum"] = f =>
        {
            if (Store.Scene(f["sceneid"]) == null) return T("-1*场景不存在");
            Db.Exec("INSERT INTO clicks(scene,n) VALUES(@p0,1) ON CONFLICT(scene) DO UPDATE SET n=n+1", f["sceneid"]);
            return T("1*" + Db.Scalar("INSERT INTO visit(user,scene,time) VALUES(@p0,@p1,@p2); SELECT last_insert_rowid();", f["username"], f["sceneid"], Store.Now()));
        },
        ["productclick"] = f =>
        {
            Db.Exec("INSERT INTO pclick(user,visit,product,time) VALUES(@p0,@p1,@p2,@p3)", f["username"], f["sceneid"], f["productid"], Store.Now());
            return T("1");
        },
        ["showsceneimage"] = f =>
        {
            var s = Store.Scene(f["sceneid"]);
            if (s == null) return T("null");
            foreach (var n in new[] { A(s, "title") + "big.jpg", A(s, "title") + ".jpg" })
            {
                var p = Path.Combine(Store.Files, "scene", n);
                if (System.IO.File.Exists(p)) return Results.Bytes(System.IO.File.ReadAllBytes(p), "image/jpeg");
            }
            return T("null");
        },

        // ---- user-made products ----
        ["saveuserproduct"] = f =>
        {
            var acc = Store.Account(f["name"]);
            if (acc == null) return T("-1*账号不存在");
            var file = f.Bytes("file"); var thumb = f.Bytes("minthumb");
            if (file == null || file.Length == 0 || thumb == null || thumb.Length == 0) return T("-1*上传的文件不完整");
            var ext = Path.GetFileName(f.FileName("file")).Split('.').Last().ToLowerInvariant();
            if (ext is not ("bluecs" or "bluec" or "png")) return T("-1*不支持的文件类型");
            var user = acc["name"];
            var id = Convert.ToInt64(Db.Scalar("INSERT INTO uproduct(user,time) VALUES(@p0,@p1); SELECT last_insert_rowid();", user, Store.Now()));
            string cid = "up" + id, title = "DIY-" + id, fn = cid + "." + ext, tn = cid + "_s.png";
            System.IO.File.WriteAllBytes(Path.Combine(Store.UserDir(user), fn), file);
            System.IO.File.WriteAllBytes(Path.Combine(Store.UserDir(user), tn), thumb);
            Db.Exec("UPDATE uproduct SET cid=@p0, title=@p1, file=@p2, thumb=@p3, size=@p4 WHERE id=@p5", cid, title, fn, tn, Clean(f["size"]), id);
            Db.Exec("UPDATE account SET pver=pver+1 WHERE name=@p0", user);
            Store.WriteUserContent(user);
            return T($"1*{cid}*{title}*{fn}*{tn}*{Store.Account(user)["pver"]}");
        },
        ["delproduct"] = f =>
        {
            var acc = Store.Account(f["name"]);
            var p = acc == null ? null : Db.Row("SELECT * FROM uproduct WHERE cid=@p0 AND user=@p1", f["id"], acc["name"]);
            if (p == null) return T("-1*产品不存在");
            foreach (var n in new[] { p["file"], p["thumb"] }) System.IO.File.Delete(Path.Combine(Store.UserDir(acc["name"]), n));
            Db.Exec("DELETE FROM uproduct WHERE id=@p0", p["id"]);
            Db.Exec("UPDATE account SET pver=pver+1 WHERE name=@p0", acc["name"]);
            Store.WriteUserContent(acc["name"]);
            return T("1*" + Store.Account(acc["name"])["pver"]);
        },
        ["Add_Userfavorite"] = f =>
        {
            var acc = Store.Account(f["username"]);
            if (acc == null) return T("-1*账号不存在");
            if (Store.Product(f["proid"]) == null && Db.Row("SELECT id FROM uproduct WHERE cid=@p0", f["proid"]) == null) return T("-1*产品不存在");
            Db.Exec("INSERT OR IGNORE INTO ufav(user,pro,brand) VALUES(@p0,@p1,@p2)", acc["name"], f["proid"], f["brandid"]);
            return T("1");
        },

        // ---- customers and orders ----
        ["cuslist"] = f => Xml(new XElement("note", Db.Rows("SELECT * FROM customer WHERE user=@p0 ORDER BY id", f["username"].Trim().ToLowerInvariant())
            .Select(r => E("c", "id", r["id"], "title", r["name"], "phone", r["phone"], "address", r["address"])))),
        ["addcustomer"] = f =>
        {
            var acc = Store.Account(f["username"]);
            if (acc == null) return T("-1*账号不存在");
            if (f["customername"].Trim() == "") return T("-1*请填写客户姓名");
            Db.Exec("INSERT INTO customer(user,name,phone,address) VALUES(@p0,@p1,@p2,@p3)", acc["name"], f["customername"].Trim(), f["customerphone"].Trim(), f["customeraddress"].Trim());
            return T("1");
        },
        ["editcustomer"] = f =>
        {
            if (f["customername"].Trim() == "") return T("-1*请填写客户姓名");
            return T(Db.Exec("UPDATE customer SET name=@p0, phone=@p1, address=@p2 WHERE id=@p3", f["customername"].Trim(), f["customerphone"].Trim(), f["customeraddress"].Trim(), f["id"]) == 1
                ? "1" : "-1*客户不存在");
        },
        ["delcustomer"] = f => T(Db.Exec("DELETE FROM customer WHERE id=@p0 AND user=@p1", f["cid"], f["username"].Trim().ToLowerInvariant()) == 1 ? "1" : "-1*客户不存在"),
        ["ordergetcode"] = f =>
        {
            var acc = Store.Account(f["username"]);
            if (acc == null) return T("-1*账号不存在");
            var t = Db.Row("SELECT token FROM addr WHERE user=@p0 AND uuid=@p1", acc["name"], f["uuid"])?["token"];
            if (t == null) Db.Exec("INSERT INTO addr(token,user,uuid,ready) VALUES(@p0,@p1,@p2,0)", t = NewId(), acc["name"], f["uuid"]);
            return T($"1*{f.Base}/addr/{t}");
        },
        ["orderadd"] = f =>
        {
            var acc = Store.Account(f["username"]);
            if (acc == null) return T("-1*账号不存在");
            if (f["pro"].Trim() == "") return T("-1*请添加产品");
            if (!Num(f["total"], out var total)) return T("-1*订单金额不正确");
            Num(f["other"], out var other);
            var id = Convert.ToInt64(Db.Scalar("INSERT INTO orders(user,time) VALUES(@p0,@p1); SELECT last_insert_rowid();", acc["name"], Store.Now()));
            var no = DateTime.Now.ToString("yyyyMMddHHmmss") + (id % 1000).ToString("000");
            var dir = Up("orders", id.ToString()); Directory.CreateDirectory(dir);
            var post = f.Bytes("post"); string postName = "";
            if (post is { Length: > 0 })
            {
                postName = post.Length > 3 && post[0] == 0xFF && post[1] == 0xD8 ? "post.jpg" : post.Length > 3 && post[0] == 0x89 ? "post.png" : "post.dat";
                System.IO.File.WriteAllBytes(Path.Combine(dir, postName), post);
                System.IO.File.WriteAllBytes(Path.Combine(dir, "min.png"), StandIns.Thumb(post, 200));
            }
            var paving = f.Bytes("paving");
            if (paving != null) System.IO.File.WriteAllBytes(Path.Combine(dir, "ProgramList.xml"), paving);
            Db.Exec("UPDATE orders SET no=@p0, type=@p1, pro=@p2, shopping=@p3, shipping=@p4, other=@p5, remaks=@p6, sname=@p7, saddress=@p8, stel=@p9, " +
                    "total=@p10, paid=@p10, state='1', post=@p11 WHERE id=@p12",
                no, f["type"] == "1" ? "1" : "0", f["pro"], f["shopping"], f["shipping"] == "" ? "0" : f["shipping"], N(other), f["remaks"],
                f["sname"], f["saddress"], f["stel"], N(total), postName, id);
            if (f["shopping"] == "1")
                foreach (var p in f["pro"].Split('$', StringSplitOptions.RemoveEmptyEntries).Select(r => r.Split('*')))
                    Db.Exec("DELETE FROM cart WHERE id=(SELECT id FROM cart WHERE user=@p0 AND pid=@p1 AND contemt=@p2 ORDER BY id LIMIT 1)", acc["name"], p[0], p.Length > 4 ? p[4] : "");
            return T($"1*{no}*{f.Base}/pay");
        },
        ["orderlist"] = f =>
        {
            var q = "%" + f["select"].Trim() + "%";
            var rows = Db.Rows("SELECT * FROM orders WHERE user=@p0 AND (@p1='all' OR @p1='' OR state=@p1) AND no IS NOT NULL AND " +
                "(no LIKE @p2 OR sname LIKE @p2 OR stel LIKE @p2 OR saddress LIKE @p2 OR remaks LIKE @p2) ORDER BY id DESC",
                f["username"].Trim().ToLowerInvariant(), f["state"], q);
            return Xml(new XElement("note", rows.Select(r => E("o", "id", r["id"], "orderid", r["no"], "time", r["time"], "total", r["total"], "paid", r["paid"],
                "state", r["state"], "shipping", r["shipping"], "remaks", r["remaks"],
                "minthumb", r["post"] == "" ? "" : $"{f.Base}/up/orders/{r["id"]}/min.png", "thumb", r["post"] == "" ? "" : $"{f.Base}/up/orders/{r["id"]}/{r["post"]}",
                "username", r["sname"], "phone", r["stel"], "address", r["saddress"]))));
        },
        ["orderinfo"] = f =>
        {
            var o = Db.Row("SELECT * FROM orders WHERE id=@p0 AND no IS NOT NULL", f["id"]);
            if (o == null) return Xml(new XElement("note", new XAttribute("type", "0"), E("xml", "other", "0", "remaks", "")));
            var note = E("note", "type", o["type"], "PayUrl", f.Base + "/pay", "State", o["state"]);
            foreach (var rec in o["pro"].Split('$', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = rec.Split('*'); string at(int i) => i < p.Length ? p[i] : "";
                var pe = E("pro", "proid", at(0), "price", at(1), "number", at(2), "remaks", at(3));
                if (o["type"] != "0")
                {
                    var prod = Store.Product(at(0));
                    pe.SetAttributeValue("title", A(prod, "title") == "" ? at(0) : A(prod, "title"));
                    pe.SetAttributeValue("contemt", at(4));
                    pe.SetAttributeValue("src", prod == null ? "" : Url(f.Base + "/files", $"{Store.Brand}/uploadfile/{A(prod, "src")}"));
                }
                note.Add(pe);
            }
            note.Add(E("xml", "other", o["other"] == "" ? "0" : o["other"], "remaks", o["remaks"]));
            return Xml(note);
        },
        ["orderdel"] = f =>
        {
            var o = Db.Row("SELECT * FROM orders WHERE id=@p0 AND user=@p1", f["id"], f["username"].Trim().ToLowerInvariant());
            if (o == null) return T("-1*订单不存在");
            if (o["state"] is not ("0" or "1" or "7")) return T("-1*该订单当前状态不能删除");
            Db.Exec("DELETE FROM orders WHERE id=@p0", o["id"]);
            var dir = Up("orders", o["id"]);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return T("1");
        },

        // ---- shop ----
        ["proNavList"] = f => Xml(new XElement("note", Store.Menu.Elements().Select(m => E("xml", "tid", A(m, "tid"), "title", A(m, "title"), "parentid", A(m, "parentid"))))),
        ["proList"] = f =>
        {
            var items = ShopItems();
            if (f["id"] != "")
            {
                var ids = new HashSet<string> { f["id"] };
                for (int n = 0; n != ids.Count;)
                {
                    n = ids.Count;
                    foreach (var m in Store.Menu.Elements()) if (ids.Contains(A(m, "parentid"))) ids.Add(A(m, "tid"));
                }
                items = items.Where(x => ids.Contains(A(x.p, "parentid")));
            }
            if (f["stock"] == "1") items = items.Where(x => Int(x.s, "stock") > 0);
            var q = f["express"].Trim();
            if (q != "") items = items.Where(x => A(x.p, "title").Contains(q, StringComparison.OrdinalIgnoreCase) || A(x.p, "cid").Contains(q.ToLowerInvariant()));
            items = f["sort"] switch
            {
                "1" => items.OrderByDescending(x => A(x.s, "time")),
                "2" => items.OrderByDescending(x => Int(x.s, "sales")),
                "3" => items.OrderByDescending(x => Price(x.p)),
                "4" => items.OrderBy(x => Price(x.p)),
                _ => items
            };
            return ShopList(f, items);
        },
        ["favoriteList"] = f =>
        {
            var favs = Favs(f["userid"]);
            return ShopList(f, ShopItems().Where(x => favs.Contains(A(x.p, "cid"))));
        },
        ["proCon"] = f =>
        {
            var (p, s) = ShopItems().FirstOrDefault(x => A(x.p, "cid") == f["id"]);
            if (p == null) return Results.NotFound();
            var ub = Uploads(f);
            var x = E("xml", "cid", A(p, "cid"), "title", A(p, "title"), "price", A(p, "price"), "weight", A(p, "weight"),
                "service", A(s, "service"), "shouhou", A(s, "shouhou"), "bigthumb", A(p, "bigthumb"), "stock", Int(s, "stock"));
            int k = 0;
            foreach (var a in p.Attributes().Where(a => a.Name.LocalName.StartsWith("xiaoguo")).OrderBy(a => a.Name.LocalName.Length).ThenBy(a => a.Name.LocalName))
                x.SetAttributeValue("xiaoguo" + k++, a.Value);
            var note = new XElement("note", E("url", "title", "src,bigthumb", "url", ub), E("url", "title", "xiaoguo,dirthumb", "url", ub), x);
            if (A(s, "group") != "")
                note.Add(new XElement("color", ShopItems().Where(y => A(y.s, "group") == A(s, "group"))
                    .Select(y => E("xml", "id", A(y.p, "cid"), "title", A(y.s, "color"), "src", A(y.p, "src")))));
            if (s.Elements("addon").Any())
                note.Add(new XElement("zengzhi", s.Elements("addon").Select(a => new XElement("xml", new XAttribute("dirthumb", A(a, "dirthumb")),
                    a.Elements("o").Select(o => E("xml", "title", A(o, "title"), "price", A(o, "price")))))));
            note.Add(new XElement("jieshao",
                new XElement("ul", new XAttribute("type", "canshu"), E("li", "title", "尺寸", "value", A(p, "size")), E("li", "title", "重量", "value", A(p, "weight"))),
                new XElement("ul", new XAttribute("type", "img"), E("li", "value", ub + A(p, "bigthumb")))));
            note.Add(new XElement("size", new XElement("ul", new XAttribute("title", "规格"), E("li", "title", "尺寸", "value", A(p, "size")))));
            return Xml(note);
        },
        ["favorite"] = f => ShopWrite(f, "INSERT OR IGNORE INTO sfav(user,pid) VALUES(@p0,@p1)"),
        ["favoriteDel"] = f => ShopWrite(f, "DELETE FROM sfav WHERE user=@p0 AND pid=@p1"),
        ["shoppingList"] = f =>
        {
            var items = ShopItems().ToDictionary(x => A(x.p, "cid"), x => x.p);
            return Xml(new XElement("note", E("url", "src", Uploads(f)),
                from r in Db.Rows("SELECT * FROM cart WHERE user=@p0 ORDER BY id", f["userid"].Trim().ToLowerInvariant())
                let p = items.GetValueOrDefault(r["pid"])
                where p != null
                select E("xml", "id", r["id"], "cid", r["pid"], "title", A(p, "title"), "price", A(p, "price"), "src", A(p, "src"), "zzprice", r["price"], "contemt", r["contemt"])));
        },
        ["shoppingAdd"] = f => ShopWrite(f, "INSERT INTO cart(user,pid,price,contemt,time) VALUES(@p0,@p1,@p2,@p3,@p4)", f["price"], f["contemt"], Store.Now()),

        // ---- VR ----
        ["uploadvr"] = f =>
        {
            var acc = Store.Account(f["userid"]);
            if (acc == null) return T("-1*账号不存在");
            var faces = new[] { "up", "down", "left", "right", "front", "back" };
            var data = faces.Select(f.Bytes).ToArray();
            if (data.Any(d => d == null || d.Length == 0)) return T("-1*全景图片不完整");
            var id = Db.Scalar("INSERT INTO vr(user,brand,scene,time) VALUES(@p0,@p1,@p2,@p3); SELECT last_insert_rowid();", acc["name"], f["brandid"], Clean(f["scenenumber"]), Store.Now()).ToString();
            var dir = Up("vr", id); Directory.CreateDirectory(dir);
            for (int i = 0; i < faces.Length; i++) System.IO.File.WriteAllBytes(Path.Combine(dir, faces[i] + ".jpg"), data[i]);
            if (f.Has("paving")) System.IO.File.WriteAllText(Path.Combine(dir, "paving.xml"), f["paving"]);
            return T($"1*{f.Base}/vr/{id}");
        },
    };

    // ---- shop helpers ----
    static IEnumerable<(XElement p, XElement s)> ShopItems() =>
        Store.Seed.Elements("shop").Select(s => (p: Store.Product(A(s, "cid")), s)).Where(x => x.p != null).ToList();
    static int Int(XElement e, string n) => int.TryParse(A(e, n), out var v) ? v : 0;
    static double Price(XElement p) => Num(A(p, "price"), out var v) ? v : 0;
    static HashSet<string> Favs(string user) => Db.Rows("SELECT pid FROM sfav WHERE user=@p0", user.Trim().ToLowerInvariant()).Select(r => r["pid"]).ToHashSet();

    /// <summary>Where the shop's product images are served.</summary>
    static string Uploads(F f) => f.Base + "/files/" + Store.Brand + "/uploadfile/";

    static IResult ShopList(F f, IEnumerable<(XElement p, XElement s)> items)
    {
        var favs = Favs(f["userid"]);
        return Xml(new XElement("note", E("url", "src", Uploads(f)),
            items.Select(x => E("xml", "cid", A(x.p, "cid"), "title", A(x.p, "title"), "price", A(x.p, "price"),
                "favorite", favs.Contains(A(x.p, "cid")) ? "1" : "0", "src", A(x.p, "src")))));
    }

    static IResult ShopWrite(F f, string sql, params object[] more)
    {
        var acc = Store.Account(f["userid"]);
        if (acc == null) return T("-1*账号不存在");
        if (!ShopItems().Any(x => A(x.p, "cid") == f["pid"])) return T("-1*商品不存在");
        Db.Exec(sql, new object[] { acc["name"], f["pid"] }.Concat(more).ToArray());
        return T("1");
    }

    // ---- §4 calls that are not actions ----
    static IResult FrontGet(F f, IQueryCollection q)
    {
        string a = q["a"];
        if (a == "applycode") return Html("邀请码", "<p>邀请码由品牌发放，请联系您的品牌商。</p>");
        if (a != "product") return Results.NotFound();
        string cid = ((string)q["id"] ?? "").ToLowerInvariant(), url = null, title = null, img = null;
        var p = Store.Product(cid);
        if (p != null)
        {
            url = Url(f.Base + "/files", $"{Store.Brand}/uploadfile/{A(p, "file")}");
            img = Url(f.Base + "/files", $"{Store.Brand}/uploadfile/{A(p, "src")}"); title = A(p, "title");
        }
        else if (Db.Row("SELECT * FROM uproduct WHERE cid=@p0", cid) is { } u)
        {
            url = Url(f.Base + "/files", $"user/{u["user"]}/{u["file"]}");
            img = Url(f.Base + "/files", $"user/{u["user"]}/{u["thumb"]}"); title = u["title"];
        }
        if (url == null) return Results.NotFound();
        if (!string.IsNullOrEmpty(q["type"])) return T(url);
        return Html(title, $"<h1>{Esc(title)}</h1><p>{Esc(Store.BrandName)}</p><img src=\"{Esc(img)}\" style=\"max-width:100%\"><p>{Esc(A(p, "content"))}</p>");
    }

    static IResult Version(HttpRequest r, string brand, string pv)
    {
        if (brand != Store.Brand || !pv.EndsWith("-v")) return Results.NotFound();
        var a = Store.Seed.Elements("app").FirstOrDefault(e => A(e, "platform") == pv[..^2]);
        if (a == null) return Results.NotFound();
        return Xml(new XElement("note", E("xml", "version", AppVersion is { Length: > 0 } ? AppVersion : A(a, "version"), "link", $"http://{r.Host.Value}/app/{Uri.EscapeDataString(A(a, "file"))}",
            "content", A(a, "content"), "force", A(a, "force") == "" ? "0" : A(a, "force"))));
    }

    // The billing stand-in: answers the order's pay data and never marks it paid.
    static IResult Pay(F f)
    {
        string no;
        try { no = Fmt.DesDec(f["c"], PayKey); } catch { return T("-1*订单号无法识别"); }
        var o = Db.Row("SELECT * FROM orders WHERE no=@p0", no);
        if (o == null) return T("-1*订单不存在");
        return T($"1*orderno={o["no"]}&total={o["total"]}&paid={o["paid"]}&state={o["state"]}&status=unpaid&channel=none");
    }

    static IResult AddressPage(string token)
    {
        if (Db.Row("SELECT token FROM addr WHERE token=@p0", token) == null) return Results.NotFound();
        string field(string n, string label) => $"<p>{label}<br><input name=\"{n}\" style=\"width:95%\"></p>";
        return Html("收货地址", $"<h2>填写收货地址</h2><form method=\"post\">{field("name", "收货人")}{field("tel", "电话")}{field("address", "地址")}{field("rem", "备注")}<button>提交</button></form>");
    }

    // A phone posts name/tel/address/rem; the app polls with username (+type=pdb to reset). Delivered once.
    static IResult Address(F f, string token)
    {
        var row = Db.Row("SELECT * FROM addr WHERE token=@p0", token);
        if (row == null) return T("");
        if (f.Has("address"))
        {
            if (f["name"].Trim() == "" || f["tel"].Trim() == "" || f["address"].Trim() == "") return T("-1*请填写收货人、电话和地址");
            Db.Exec("UPDATE addr SET name=@p0, tel=@p1, address=@p2, rem=@p3, ready=1 WHERE token=@p4", f["name"].Trim(), f["tel"].Trim(), f["address"].Trim(), f["rem"].Trim(), token);
            return T("1");
        }
        if (f["username"].Trim().ToLowerInvariant() != row["user"]) return T("");
        if (f["type"] == "pdb" || row["ready"] != "1")
        {
            Db.Exec("UPDATE addr SET ready=0 WHERE token=@p0", token);
            return T("");
        }
        Db.Exec("UPDATE addr SET ready=0 WHERE token=@p0", token);
        return Xml(new XElement("note", E("xml", "name", row["name"], "tel", row["tel"], "address", row["address"], "rem", row["rem"])));
    }

    static IResult VrPage(string id)
    {
        var v = Db.Row("SELECT * FROM vr WHERE id=@p0", id);
        if (v == null) return Results.NotFound();
        var imgs = string.Concat(new[] { "front", "back", "left", "right", "up", "down" }.Select(n => $"<p>{n}<br><img src=\"/up/vr/{v["id"]}/{n}.jpg\" style=\"max-width:100%\"></p>"));
        return Html(v["scene"], $"<h2>{Esc(Store.BrandName)} {Esc(v["scene"])}</h2>{imgs}");
    }
}
