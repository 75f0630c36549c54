/*
 * Wraps SQLite access for a shared app database at persistentDataPath/Data/Data.db and for
 * per-user databases at persistentDataPath/User/<User_Name>/Data/Data.db. A DataHelper instance
 * opens one connection in its constructor and reuses it across calls, for example ExistsUserName
 * followed by ExecuteNonQueryInit; an IsCloseConn flag decides which call closes and disposes that
 * connection. The static methods open a fresh connection per call instead. Every statement goes
 * through CreateCommand, which binds values by position to @p0, @p1 and so on.
 * CreateAllSceneDataBase builds or rebuilds the shared schema based on a stored version string,
 * and UserDataHelper creates the per-user plan table.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using System.Xml;

public class DataHelper
{
    /// <summary>
    /// Built once when the type initializes, from whatever persistentDataPath holds at that moment;
    /// SetConnString recomputes it, and only connections created afterwards see the new path.
    /// </summary>
    public static string Strcn = "data source=" + GlobalClass.persistentDataPath + "/Data/Data.db";
    /// <summary>
    /// Each instance owns this connection, created from Strcn when the instance is constructed, so
    /// an instance must be built after SetConnString if the path has changed.
    /// </summary>
    public SqliteConnection SqlConn = new SqliteConnection(Strcn);

    public DataHelper()
    {
        // Opening here lets every instance method run commands immediately. The caller must finish
        // with Close or with a call passing IsCloseConn true; either one disposes the connection,
        // and the instance cannot be used again afterwards.
        SqlConn.Open();
    }

    public static void SetConnString()
    {
        Strcn = "data source=" + GlobalClass.persistentDataPath + "/Data/Data.db";
    }

    public void Close()
    {
        SqlConn.Close();
        SqlConn.Dispose();
    }

    #region PrivateMethod

    /// <summary>
    /// 创建带参数的命令，参数依次命名为 @p0、@p1 ...
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="conn"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    internal static SqliteCommand CreateCommand(string sql, SqliteConnection conn, params string[] values)
    {
        // Values bind by position: values[0] to @p0, values[1] to @p1, so the SQL placeholders
        // must follow the same order as the arguments. For example, CreateCommand(sql, conn, "7",
        // null) binds @p0 = "7" and @p1 = empty string, because null is replaced before binding.
        SqliteCommand command = new SqliteCommand(sql, conn);
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("@p" + i, values[i] ?? string.Empty);
        }
        return command;
    }

    /// <summary>
    /// 客户端查询方法
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="IsCloseConn"></param>
    /// <returns></returns>
    public DataTable ExecuteDataBase(string sql, bool IsCloseConn = true)
    {
        // The public entry point runs SQL with no parameters; the parameterized overload is
        // private and used by the static user lookups.
        return ExecuteDataBase(sql, IsCloseConn, new string[0]);
    }

    /// <summary>
    /// Copies the reader into a DataTable whose columns take their names from the result set, so
    /// callers can index rows by position or by column name. Returns null on any exception,
    /// including SQL errors, instead of throwing.
    /// </summary>
    private DataTable ExecuteDataBase(string sql, bool IsCloseConn, params string[] values)
    {
        try
        {
            SqliteCommand command = CreateCommand(sql, SqlConn, values);
            SqliteDataReader reader = command.ExecuteReader();
            DataTable table = new DataTable();
            // Columns are created before any row is read, so an empty result still gives a table
            // with its columns and zero rows.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                table.Columns.Add(reader.GetName(i));
            }
            while (reader.Read())
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[i] = reader.GetValue(i);
                }
                table.Rows.Add(row);
            }
            command.Dispose();
            reader.Close();

            // The same close happens in the catch below, so the flag alone decides what happens to
            // the connection, whether the query succeeds or fails.
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }

            return table;
        }
        catch
        {
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            return null;
        }
    }
    /// <summary>
    /// 客户端初始化专用方法(执行无返回结果的SQL)
    /// </summary>
    /// <param name="sql"></param>
    /// <returns></returns>
    public bool ExecuteNonQueryInit(string sql, bool IsCloseConn = true)
    {
        return ExecuteNonQueryInit(sql, IsCloseConn, new string[0]);
    }

    /// <summary>
    /// Returns true whenever the statement runs without an exception, whatever the number of
    /// affected rows, so an update that matches nothing still returns true; any error gives false.
    /// </summary>
    private bool ExecuteNonQueryInit(string sql, bool IsCloseConn, params string[] values)
    {
        try
        {
            SqliteCommand cmmd = CreateCommand(sql, SqlConn, values);
            cmmd.ExecuteNonQuery();

            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }

            return true;
        }
        catch
        {
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }

            return false;
        }
    }

    #endregion

    #region Public Method

    #region 数据库操作

    /// <summary>
    /// 添加一个临时模型
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="Scene_Number"></param>
    /// <param name="Scene_Image"></param>
    /// <param name="Scene_Text"></param>
    /// <param name="Space_Type"></param>
    /// <param name="Space_Style"></param>
    /// <param name="House_Type"></param>
    /// <param name="Scene_Url"></param>
    /// <param name="Scene_Path"></param>
    /// <param name="Scene_ClickSum"></param>
    /// <param name="Scene_Layout"></param>
    /// <returns></returns>
    public bool InsertScene(string ID, string Scene_Number, string Scene_Image, string Scene_Text, string Space_Type, string Space_Style, string House_Type, string Scene_Url, string Scene_Path, string Scene_ClickSum, string Scene_Layout)
    {
        // An existing ID returns true without touching the stored row, so the result reports that
        // the scene is present, not that it was newly inserted.
        if (!ExistsScene(ID))
        {
            string sql = "insert into scenelist (id,scene_number,scene_image,scene_text,space_type,space_style,house_type,scene_url,scene_path,scene_clicksum,scene_layout) values (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)";

            // Passes IsCloseConn false so a caller can insert many scenes on one instance and
            // close it once at the end; the eleven values fill @p0 to @p10 in column order.
            return ExecuteNonQueryInit(sql, false, ID, Scene_Number, Scene_Image, Scene_Text, Space_Type, Space_Style, House_Type, Scene_Url, Scene_Path, Scene_ClickSum, Scene_Layout);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 根据ID判断一个模型是否存在
    /// </summary>
    /// <param name="SceneId"></param>
    /// <returns></returns>
    public bool ExistsScene(string SceneId)
    {
        // Uses the instance connection and leaves it open, so other calls on the same instance can
        // follow.
        string sql = "select id from scenelist where id=@p0";
        SqliteCommand cmmd = CreateCommand(sql, SqlConn, SceneId);
        SqliteDataReader dr = cmmd.ExecuteReader();
        if (dr.Read())
        {
            dr.Close();
            return true;
        }
        else
        {
            dr.Close();
            return false;
        }
    }

    /// <summary>
    /// 更新模型点击量
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="ClickSum"></param>
    /// <returns></returns>
    public bool UpdateSceneClick(string ID, string ClickSum)
    {
        // ClickSum is @p0 and ID is @p1, so the argument order on the next line follows the
        // placeholders, not the parameter list.
        string strsql = "update scenelist set scene_clicksum=@p0 where id=@p1";
        return ExecuteNonQueryInit(strsql, false, ClickSum, ID);
    }

    /// <summary>
    /// 客户端用户名是否存在
    /// </summary>
    /// <param name="UserName"></param>
    /// <returns></returns>
    private bool ExistsUserName(string UserName)
    {
        string sql = "select id from userbrand where user_name=@p0";
        SqliteCommand cmmd = CreateCommand(sql, SqlConn, UserName);
        SqliteDataReader dr = cmmd.ExecuteReader();
        if (dr.Read())
        {
            dr.Close();
            return true;
        }
        else
        {
            dr.Close();
            return false;
        }
    }

    public static bool SetUserInformation(string User_Name, string Password, string Brand_Id, string Brand_Name, string Permissions, string Exptime, string Role, string Offlinenum)
    {
        DataHelper dh = new DataHelper();
        // Upserts by user name: the insert is swapped for an update when the name already exists.
        // Both statements give @p0 to @p7 the same meaning, with @p0 moving into the WHERE clause
        // for the update, so one argument list serves both.
        string sql = "insert into userbrand (user_name,password,brand_id,brand_name,permissions,exptime,role,offlinenum) values (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)";

        if (dh.ExistsUserName(User_Name))
        {
            sql = "update userbrand set password=@p1, brand_id=@p2,brand_name=@p3,permissions=@p4,exptime=@p5,role=@p6, offlinenum=@p7 where user_name=@p0";
        }
        // Passing true closes and disposes this helper's connection after the write, ending the
        // instance's use.
        return dh.ExecuteNonQueryInit(sql, true, User_Name, Password, Brand_Id, Brand_Name, Permissions, Exptime, Role, Offlinenum);
    }

    public static string GetRole(string User_Name)
    {
        DataHelper dh = new DataHelper();
        // The existence check and the select share one connection. ExistsUserName leaves it open,
        // the select closes it, and the else branch closes it explicitly, so both paths release
        // it. An unknown user gives an empty string.
        if (dh.ExistsUserName(User_Name))
        {
            string sql = "select role from userbrand where user_name=@p0";
            DataTable table = dh.ExecuteDataBase(sql, true, User_Name);
            // Reads the first column of the first row; a DBNull value becomes an empty string
            // through ToString.
            return table.Rows[0][0].ToString();
        }
        else
        {
            dh.Close();
            return string.Empty;
        }
    }

    public static string GetPermissions(string User_Name)
    {
        DataHelper dh = new DataHelper();
        // Same connection pattern as GetRole, applied to the permissions column.
        if (dh.ExistsUserName(User_Name))
        {
            string sql = "select permissions from userbrand where user_name=@p0";
            DataTable table = dh.ExecuteDataBase(sql, true, User_Name);
            return table.Rows[0][0].ToString();
        }
        else
        {
            dh.Close();
            return string.Empty;
        }
    }

    public static string GetExptime(string User_Name)
    {
        DataHelper dh = new DataHelper();
        if (dh.ExistsUserName(User_Name))
        {
            string sql = "select exptime from userbrand where user_name=@p0";
            // The try turns a failed select, which returns null, or an empty result into an empty
            // string instead of an exception.
            try
            {
                DataTable table = dh.ExecuteDataBase(sql, true, User_Name);
                return table.Rows[0][0].ToString();
            }
            catch
            {
                dh.Close();
                return string.Empty;
            }
        }
        else
        {
            dh.Close();
            return string.Empty;
        }
    }

    public static string[] GetUserInformation(string User_Name)
    {
        string sql = "select password,brand_id,brand_name,permissions,exptime,role,offlinenum from userbrand where user_name=@p0";
        // Uses a fresh static connection rather than an instance. Returns the seven columns in
        // SELECT order, password first and offlinenum last, or null when the user has no row.
        DataTable table = SelectDataBase(sql, User_Name);
        if (table.Rows.Count > 0)
        {
            string Password = table.Rows[0][0].ToString();
            string Brand_Id = table.Rows[0][1].ToString();
            string Brand_Name = table.Rows[0][2].ToString();
            string Permissions = table.Rows[0][3].ToString();
            string Exptime = table.Rows[0][4].ToString();
            string Role = table.Rows[0][5].ToString();
            string OfflineNum = table.Rows[0][6].ToString();
            return new string[7] { Password, Brand_Id, Brand_Name, Permissions, Exptime, Role, OfflineNum };
        }
        else
        {
            return null;
        }
    }

    public static void SetOfflineNum(string User_Name, string Num)
    {
        string sql = "update userbrand set offlinenum=@p0 where user_name=@p1";
        // Num binds to @p0 and User_Name to @p1; the success flag of the write is discarded.
        ExecuteNonQuery(sql, Num, User_Name);
    }

    public static string[] GetLoginUser()
    {
        // Relies on the single row with id 1 that CreateAllSceneDataBase seeds. Indexes 1 and 2
        // are user_name and password, following the column order of that CREATE statement. Without
        // the row, two empty strings are returned.
        string sql = "select * from userlogin where id=1";
        DataTable table = SelectDataBase(sql);
        if (table.Rows.Count > 0)
        {
            return new string[2] { table.Rows[0][1].ToString(), table.Rows[0][2].ToString() };
        }
        return new string[2] { string.Empty, string.Empty };
    }

    public static void SetLoginUser(string User_Name, string Password)
    {
        // Only updates row id 1 and never inserts, so it depends on that seeded row existing.
        string sql = "update userlogin set user_name=@p0,password=@p1 where id=1";
        ExecuteNonQuery(sql, User_Name, Password);
    }

    /// <summary>
    /// 通过场景编号查找场景
    /// </summary>
    /// <param name="Number"></param>
    /// <returns></returns>
    public static DataTable SelectSceneBySceneNumber(string Number)
    {
        string sql = "select * from scenelist where scene_number=@p0";
        // Exact match on scene_number, so the table can hold zero, one or several rows.
        return SelectDataBase(sql, Number);
    }

    public static DataTable SelectSceneBySceneId(string id)
    {
        string sql = "select * from scenelist where id=@p0";
        return SelectDataBase(sql, id);
    }

    /// <summary>
    /// 根据模型类型查找
    /// </summary>
    /// <returns></returns>
    public static DataTable SelectSceneByTypeAndStyle(string space_type, string space_style, string house_type, string Sort, string Layout)
    {
        // Builds the WHERE clause piece by piece, leaving out each filter whose value is "all".
        // Each placeholder is numbered with values.Count just before its value is added, so the
        // numbering stays contiguous whichever filters apply.
        string whereopt = string.Empty;
        List<string> values = new List<string>();
        if (space_type != "all")
        {
            whereopt = whereopt + "where space_type like @p" + values.Count + " ";
            // space_type and house_type match as substrings through LIKE with % on both sides;
            // space_style and the layout must match exactly.
            values.Add("%" + space_type + "%");
        }
        if (space_style != "all")
        {
            if (whereopt != string.Empty)
            {
                whereopt = whereopt + "and space_style=@p" + values.Count + " ";
            }
            else
            {
                whereopt = whereopt + "where space_style=@p" + values.Count + " ";
            }
            values.Add(space_style);
        }
        if (house_type != "all")
        {
            if (whereopt != string.Empty)
            {
                whereopt = whereopt + "and house_type like @p" + values.Count + " ";
            }
            else
            {
                whereopt = whereopt + "where house_type like @p" + values.Count + " ";
            }
            values.Add("%" + house_type + "%");
        }
        // The layout filter is always added, so the query is never unfiltered. Example: type
        // "all", style "3", house "all", layout "0" gives "where space_style=@p0 and
        // scene_layout=@p1" with values ["3", "0"].
        if (whereopt == string.Empty)
        {
            whereopt = "where scene_layout=@p" + values.Count;
        }
        else
        {
            whereopt = whereopt + " and scene_layout=@p" + values.Count;
        }
        values.Add(Layout);
        string sortopt = "id";
        // Only these fixed column names reach the ORDER BY text; any other Sort value falls back
        // to id, and the order is always descending.
        switch (Sort)
        {
            case "Area": sortopt = "scene_area"; break;
            case "Popularity": sortopt = "scene_clicksum"; break;
        }
        string sql = "select * from scenelist " + whereopt + " order by " + sortopt + " desc";
        return SelectDataBase(sql, values.ToArray());
    }

    /// <summary>
    /// 根据模型标题查找
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static DataTable SelectSceneByText(string text, string sort, string layout)
    {
        string sortopt = "id";
        switch (sort)
        {
            case "Area": sortopt = "scene_area"; break;
            case "Popularity": sortopt = "scene_clicksum"; break;
        }
        // The text is matched as a substring of scene_number, not scene_text, and the layout must
        // match exactly; sorting uses the same mapping as SelectSceneByTypeAndStyle.
        string strsql = "select * from scenelist where scene_number like @p0 and scene_layout=@p1 order by";
        strsql = strsql + " " + sortopt + " desc";
        return SelectDataBase(strsql, "%" + text + "%", layout);
    }

    public static string SceneNumberToId(string number)
    {
        // Limited to layout '0'; returns the id from the first matching row.
        string sql = "select id from scenelist where scene_number=@p0 and scene_layout='0'";
        DataTable table = SelectDataBase(sql, number);
        return table.Rows[0][0].ToString();
    }

    public static DataTable GetSceneClick()
    {
        string sql = "select id,scene_clicksum from scenelist";
        return SelectDataBase(sql);
    }

    public static bool AddSceneClick(string ID)
    {
        // The increment runs inside SQLite, so the current count is never read into the app first;
        // true only means the statement ran, even if no row had this ID.
        string sql = "update scenelist set scene_clicksum=scene_clicksum+1 where id=@p0";
        return ExecuteNonQuery(sql, ID);
    }

    public static bool DeleteAllScene()
    {
        // Removes every scene row but keeps the table itself.
        string strsql = "delete from scenelist";
        return ExecuteNonQuery(strsql);
    }

    public static string[] GetSceneStyleAndType(string SceneNumber)
    {
        string sql = "select space_style,space_type from scenelist where scene_number=@p0";
        DataTable table = SelectDataBase(sql, SceneNumber);
        string[] types = new string[2];
        // Resolves the scene's style and type ids to names through the scene-type XML nodes. Only
        // an exact single match is processed; otherwise both entries stay null.
        if (table.Rows.Count == 1)
        {
            string styleId = table.Rows[0][0].ToString();
            // The type id is the second '-'-separated segment of space_type; for "1-5" that is
            // "5".
            string typeId = table.Rows[0][1].ToString().Split('-')[1];

            // Loads the node list lazily on first use.
            if (GlobalClass.SceneTypeNodes == null)
            {
                GlobalClass.GetSceneType();
            }
            foreach (XmlNode node in GlobalClass.SceneTypeNodes)
            {
                // Style names come only from nodes whose parentid is "2", and type names only from
                // nodes with parentid "0" or "1", so the same id under another parent is ignored.
                if (node.Attributes["id"].Value == styleId && node.Attributes["parentid"].Value == "2")
                {
                    types[0] = node.Attributes["name"].Value;
                }
                if (node.Attributes["id"].Value == typeId)
                {
                    if (node.Attributes["parentid"].Value == "0" || node.Attributes["parentid"].Value == "1")
                    {
                        types[1] = node.Attributes["name"].Value;
                    }
                }
                // Stops scanning once both names are found; index 0 holds the style name and index
                // 1 the type name.
                if (!string.IsNullOrEmpty(types[0]) && !string.IsNullOrEmpty(types[1]))
                {
                    break;
                }
            }
        }

        return types;
    }

    public static string GetSceneStyle(string SceneNumber)
    {
        string sql = "select space_style from scenelist where scene_number=@p0";
        DataTable table = SelectDataBase(sql, SceneNumber);

        // Returns an empty string when the scene number matches zero or several rows, or when its
        // space_style is empty.
        if (table.Rows.Count == 1)
        {
            string styleId = table.Rows[0][0].ToString();

            if (styleId != string.Empty)
            {
                string styleName = string.Empty;
                if (GlobalClass.SceneTypeNodes == null)
                {
                    GlobalClass.GetSceneType();
                }
                // Scans every node without stopping, so if several parentid "2" nodes share the
                // id, the last one's name wins; no match leaves the empty string.
                foreach (XmlNode node in GlobalClass.SceneTypeNodes)
                {
                    if (node.Attributes["id"].Value == styleId && node.Attributes["parentid"].Value == "2")
                    {
                        styleName = node.Attributes["name"].Value;
                    }
                }

                return styleName;
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 创建数据库
    /// </summary>
    public static void CreateAllSceneDataBase()
    {
        // Refreshes Strcn first so the DataHelper instances below connect to the current
        // persistentDataPath.
        SetConnString();
        // Version tag written into dbversion; an existing database that stores any other value is
        // rebuilt.
        string dbversion = "4.0";
        // Each CREATE is preceded by DROP TABLE IF EXISTS, so running the script on an existing
        // file wipes these tables and their data before recreating them.
        string createSceneListSql = "DROP TABLE IF EXISTS [scenelist];" + "CREATE TABLE [scenelist]\r\n                                   ([id] [varcher](20) NOT NULL," + "[scene_number] [text] NOT NULL, " + "[scene_image] [text] NOT NULL ,\r\n                                   [scene_text] [text] NOT NULL," +
            " [space_type] [text],\r\n                                   [space_style] [text]," + "[house_type] [text],[scene_url] [text] Not Null," +
            "[scene_path] [text] NOT NULL,[scene_layout][vercher](2) NOT NULL," + "[scene_clicksum][int](10), [scene_area][varcher](20))";

        string createUserBrandSql = "DROP TABLE IF EXISTS [userbrand];" + "CREATE TABLE [userbrand]\r\n                                   ([id] INTEGER PRIMARY KEY," +
            "[user_name] [text] NOT NULL," + "[password][vercher](32) NOT NULL, [brand_id] [varcher](20) NOT NULL," +
            "[brand_name] [text] NOT NULL," + "[permissions] [text] NOT NULL," +
            "[exptime][text],[role][vercher](1) NOT NULL,[offlinenum][vercher](2) NOT NULL)";

        //记录用户登录信息
        string createUserLoginSql = "DROP TABLE IF EXISTS [userlogin];"
            + "CREATE TABLE [userlogin] ([id] INTEGER PRIMARY KEY,[user_name][text],[password][text])";

        string sqlVersion = "DROP TABLE IF EXISTS [dbversion];" + "CREATE TABLE [dbversion]\r\n                                   ([id] INTEGER PRIMARY KEY," +
            "[version] [text] NOT NULL)";
        try
        {
            if (!Directory.Exists(GlobalClass.persistentDataPath + "/Data"))
            {
                Directory.CreateDirectory(GlobalClass.persistentDataPath + "/Data");
            }
            string dbname = GlobalClass.persistentDataPath + "/Data/Data.db";
            if (!File.Exists(dbname))
            {
                SqliteConnection.CreateFile(dbname);
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                builder.DataSource = dbname;

                DataHelper dh = new DataHelper();
                // The whole script runs as one command: dbversion is created and seeded first,
                // then the three tables, and finally one empty userlogin row. In freshly created
                // tables, that row and the dbversion row both get id 1, which GetDBVersion,
                // GetLoginUser and SetLoginUser query.
                string sql = sqlVersion + ";insert into dbversion (version) values ('" + dbversion + "');" + createSceneListSql + ";" + createUserBrandSql + ";" + createUserLoginSql + ";" + "insert into userlogin (user_name,password) values ('','')";
                // Uses the default IsCloseConn, so the connection is closed and disposed after the
                // script.
                dh.ExecuteNonQueryInit(sql);
            }
            else
            {
                DataHelper dh = new DataHelper();
                // Passes false so the same open connection can then run the rebuild script. A
                // missing dbversion table makes GetDBVersion return an empty string, which differs
                // from the version and triggers the rebuild.
                string olddb = dh.GetDBVersion(false);
                if (olddb != dbversion)
                {
                    // A rebuild on version mismatch drops scenelist, userbrand and userlogin along
                    // with all their rows.
                    string sql = sqlVersion + ";insert into dbversion (version) values ('" + dbversion + "');" + createSceneListSql + ";" + createUserBrandSql + ";" + createUserLoginSql + ";" + "insert into userlogin (user_name,password) values ('','')";
                    dh.ExecuteNonQueryInit(sql);
                }
                else
                {
                    // Versions match, so the only step left is to release the connection opened
                    // for the check.
                    dh.Close();
                }
            }
        }
        catch (System.Exception ex)
        {
            // Any exception, such as a file or directory error, is logged and shown in a message
            // box instead of propagating.
            Debug.Log(ex);
            UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);
        }
    }

    /// <summary>
    /// 取得当期数据库版本
    /// </summary>
    /// <returns></returns>
    public string GetDBVersion(bool IsCloseConn)
    {
        string sql = "select version from dbversion where id=1";
        try
        {
            // Any failure, including a null table when dbversion is missing or an empty result
            // with no row id 1, is caught and turned into an empty string.
            return ExecuteDataBase(sql, IsCloseConn).Rows[0][0].ToString();
        }
        catch
        {
            return string.Empty;
        }
    }

    #endregion

    #region 通用方法

    /// <summary>
    /// 通用方法
    /// </summary>
    /// <param name="sql"></param>
    /// <returns></returns>
    public static bool ExecuteNonQuery(string sql)
    {
        return ExecuteNonQuery(sql, new string[0]);
    }

    private static bool ExecuteNonQuery(string sql, params string[] values)
    {
        // Each call opens its own connection from the current Strcn, independent of any DataHelper
        // instance; true means no exception was thrown, and false covers any failure, including
        // opening the database.
        SqliteConnection SqlConn = new SqliteConnection(Strcn);
        try
        {
            SqlConn.Open();
            SqliteCommand cmmd = CreateCommand(sql, SqlConn, values);
            cmmd.ExecuteNonQuery();
            SqlConn.Close();
            return true;
        }
        catch
        {
            SqlConn.Close();
            return false;
        }
    }

    public static DataTable SelectDataBase(string sql)
    {
        return SelectDataBase(sql, new string[0]);
    }

    private static DataTable SelectDataBase(string sql, params string[] values)
    {
        // Builds the table the same way as ExecuteDataBase but on a per-call connection that is
        // closed and disposed on both paths; returns null on any failure rather than throwing.
        SqliteConnection myconnection = new SqliteConnection(Strcn);
        try
        {
            myconnection.Open();
            SqliteCommand command = CreateCommand(sql, myconnection, values);
            SqliteDataReader reader = command.ExecuteReader();
            DataTable table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                table.Columns.Add(reader.GetName(i));
            }
            while (reader.Read())
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[i] = reader.GetValue(i);
                }
                table.Rows.Add(row);
            }
            command.Dispose();
            reader.Close();
            myconnection.Close();
            myconnection.Dispose();
            return table;
        }
        catch
        {
            myconnection.Close();
            myconnection.Dispose();
            return null;
        }
    }

    #endregion

    #endregion
}

/// <summary>
/// Static helper for the current user's own database; every method builds its connection string
/// from User_Name at call time, and plan rows are scoped by Brand.
/// </summary>
public class UserDataHelper
{
    public UserDataHelper()
    {

    }

    #region Property
    /// <summary>
    /// Static session values with built-in defaults; assigning User_Name redirects every later call
    /// to that user's database folder, and Brand decides which plans are visible.
    /// </summary>
    public static string User_Name = "demo_user";
    public static AppType appType;
    public static string AppBrand = "3";
    public static string Brand = "3";
    public static string Brand_Name = "示例品牌";
    public static string Permissions = "1111031";
    public static string Sex = "男";
    public static string PeopleName = "demo_user";
    public static System.DateTime ExpirationTime;
    public static string PhoneNumber = "00000000000";
    public static string Role = "4";

    /// <summary>
    /// 登陆方式
    /// </summary>
    public static string Loginway = "1";
    public static bool FaceOpen;
    #endregion


    public static string GetConnString()
    {
        // Example: User_Name "demo_user" gives "data source=" followed by persistentDataPath +
        // "/User/demo_user/Data/Data.db".
        return "data source=" + GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data/Data.db";
    }

    #region 通用方法

    public static bool ExecuteNonQuery(string sql)
    {
        return ExecuteNonQuery(sql, new string[0]);
    }

    private static bool ExecuteNonQuery(string sql, params string[] values)
    {
        // Mirrors DataHelper.ExecuteNonQuery but targets the per-user database; it reuses
        // DataHelper.CreateCommand, so the @pN binding rules are identical.
        SqliteConnection SqlConn = new SqliteConnection(GetConnString());
        try
        {
            SqlConn.Open();
            SqliteCommand cmmd = DataHelper.CreateCommand(sql, SqlConn, values);
            cmmd.ExecuteNonQuery();
            SqlConn.Close();
            return true;
        }
        catch
        {
            SqlConn.Close();
            return false;
        }
    }

    public static DataTable SelectDataBase(string sql)
    {
        return SelectDataBase(sql, new string[0]);
    }

    private static DataTable SelectDataBase(string sql, params string[] values)
    {
        // Returns null on any failure, such as a missing userplan table, instead of throwing.
        SqliteConnection myconnection = new SqliteConnection(GetConnString());
        try
        {
            myconnection.Open();
            SqliteCommand command = DataHelper.CreateCommand(sql, myconnection, values);
            SqliteDataReader reader = command.ExecuteReader();
            DataTable table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                table.Columns.Add(reader.GetName(i));
            }
            while (reader.Read())
            {
                DataRow row = table.NewRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[i] = reader.GetValue(i);
                }
                table.Rows.Add(row);
            }
            myconnection.Close();
            return table;
        }
        catch
        {
            myconnection.Close();
            return null;
        }
    }

    #endregion

    #region 方案

    /// <summary>
    /// 通过名字检查方案是否存在
    /// </summary>
    /// <param name="PlanName"></param>
    /// <returns></returns>
    public static bool SelectPlanByName(string PlanName)
    {
        // A plan counts as existing only under the current Brand; the same name stored under
        // another brand is not found.
        string sql = "select id from userplan where plan_name=@p0 and user_brand=@p1";
        SqliteConnection myconnection = new SqliteConnection(GetConnString());
        // Opened outside any try, so an error while opening or querying propagates to the caller.
        myconnection.Open();
        SqliteCommand command = DataHelper.CreateCommand(sql, myconnection, PlanName, Brand);
        SqliteDataReader reader = command.ExecuteReader();
        if (reader.Read())
        {
            myconnection.Close();
            return true;
        }
        else
        {
            myconnection.Close();
            return false;
        }
    }

    /// <summary>
    /// 插入或更新一个方案
    /// </summary>
    /// <param name="PlanName"></param>
    /// <returns></returns>
    public static bool InsertPlan(string PlanName, string SceneId, string SceneTitle, string PlanTime)
    {
        // A duplicate name for the brand is skipped and still reported as success; existing plans
        // are never overwritten.
        if (!SelectPlanByName(PlanName))
        {
            string sql = "insert into userplan (user_brand,plan_name,scene_id,scene_title,plan_time) values (@p0,@p1,@p2,@p3,@p4)";
            // Brand fills user_brand so that GetPlan and DeletePlan see the new row.
            return ExecuteNonQuery(sql, Brand, PlanName, SceneId, SceneTitle, PlanTime);
        }
        else
        {
            return true;
        }
    }


    /// <summary>
    /// 删除一个方案
    /// </summary>
    /// <param name="PlanName"></param>
    /// <returns></returns>
    public static bool DeletePlan(string PlanName)
    {
        // Deletes every row with this name under the current brand.
        string sql = "delete from userplan where plan_name=@p0 and user_brand=@p1";
        return ExecuteNonQuery(sql, PlanName, Brand);
    }

    /// <summary>
    /// 得到方案列表
    /// </summary>
    /// <returns></returns>
    public static DataTable GetPlan()
    {
        // Ordered by id descending, so the most recently inserted plans normally come first.
        string sql = "select * from userplan where user_brand=@p0 order by id desc";
        return SelectDataBase(sql, Brand);
    }

    #endregion

    /// <summary>
    /// 生成用户场景数据库
    /// </summary>
    public static void CreatUserSceneDataBase()
    {
        try
        {
            // Creates the user's folder and database only when they are missing; an existing file
            // is left as is, so its tables are never recreated here.
            if (!Directory.Exists(GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data"))
            {
                Directory.CreateDirectory(GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data");
            }
            string dbname = GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data/Data.db";
            if (!File.Exists(dbname))
            {
                SqliteConnection.CreateFile(dbname);
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                builder.DataSource = dbname;

                //方案
                string createUserPlanSql = "DROP TABLE IF EXISTS [userplan];" + "CREATE TABLE [userplan]\r\n                                   ([id] INTEGER PRIMARY KEY," + "[user_brand] [text] NOT NULL," + "[plan_name] [text] NOT NULL,[scene_id] [text] NOT NULL,[scene_title] [text] NOT NULL,[plan_time] [text] NOT NULL)";

                // CreateTable connects through GetConnString, so it targets this same file only
                // while User_Name stays unchanged.
                CreateTable(createUserPlanSql);
            }
        }
        catch (System.Exception ex)
        {
            UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);
        }
    }

    public static void CreateTable(string sql)
    {
        // Runs the SQL without parameters on a per-call connection; exceptions are not caught here
        // and reach the caller, which CreatUserSceneDataBase turns into a message box.
        SqliteConnection myconnection = new SqliteConnection(GetConnString());
        myconnection.Open();
        SqliteCommand command = new SqliteCommand(sql, myconnection);
        command.ExecuteNonQuery();
        myconnection.Close();
    }

}
