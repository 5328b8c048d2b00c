/*
 * Keeps a chat client's local data in SQLite files under the roaming application-data folder.
 * There is one shared setup.db of login settings, and each login has its own folder holding a
 * message-counter file, one message file per chat or group, and map files. Each public method
 * builds its file path from db_local, opens its own connection with the fixed password, runs its
 * statements and closes it, so no connection is shared between calls. Most methods create the
 * folder, file and table on first use. get_msg_counter, set_msg_counter and set_last_loc do not
 * create them, so they rely on init_counter_db or get_last_loc having run first for that login.
 * The message-file methods pass their path through check_db_path before touching the disk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

using System.IO;
namespace SQL_LIB
{

    public class sql_class
    {
        /// <summary>
        /// One row of table_msg. The seven fields line up in order with the columns id, msg, ts,
        /// json_msg, ref_mid, msg_status and type, and are filled by get_data_sqlite and
        /// get_data_sqlite_group.
        /// </summary>
        public class sqlite_data
        {
            public string id = "";

            // 傳送訊息
            public String message = "";

            // 時間戳記
            public String ts = "";

            // json 物件
            public String json_msg = "";

            // mid
            public String ref_mid = "";

            // 訊息狀態
            public String msg_status = "";

            /// <summary>
            /// Message type text, stored and returned exactly as the caller passed it.
            /// </summary>
            public String type = "";

        }
        /// <summary>
        /// One row of table_map, keyed by id. get_map returns one of these with empty pic_str, lat
        /// and lon when the id has no stored values.
        /// </summary>
        public class map_data
        {
            public string id = "";

            /// <summary>
            /// Text written by set_map_pic; empty until that method runs for the id.
            /// </summary>
            public String pic_str = "";

            /// <summary>
            /// Latitude and longitude are kept as text, exactly as set_map_loc received them.
            /// </summary>
            public String lat = "";

            public String lon = "";
        }
        /// <summary>
        /// The saved map view returned by get_last_loc.
        /// </summary>
        public class loc
        {
            public String lat = "";

            public String lon = "";

            /// <summary>
            /// This default of 10 survives only when get_last_loc opens an existing file that has
            /// no 'loc' row; otherwise the stored or seeded zoom replaces it.
            /// </summary>
            public int zoom = 10;
        }
        // 這邊要開始去判斷db 有沒有存在

        String db_local = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);


        /// <summary>
        /// Tests only that the file exists, not that it holds the expected table. Every
        /// lazily-initialising method uses this result to choose between its create branch and its
        /// open branch.
        /// </summary>
        public  Boolean check_db_exists(string o_datasource)
        {
            return File.Exists(o_datasource);
        }

        // 確認資料庫檔案位於該使用者的資料夾內
        private void check_db_path(string login_id, string o_path)
        {
            string v_db = Path.GetFullPath(db_local + "\\db").TrimEnd('\\') + "\\";
            // A login_id such as ".." resolves to a folder above v_db, which the first test below
            // rejects.
            string v_dir = Path.GetFullPath(v_db + login_id).TrimEnd('\\') + "\\";
            string v_full = Path.GetFullPath(o_path);
            // The comparison ignores case, as Windows paths do, so "DB" and "db" count as the same
            // folder.
            if (!v_dir.StartsWith(v_db, StringComparison.OrdinalIgnoreCase)
                || !v_full.StartsWith(v_dir, StringComparison.OrdinalIgnoreCase))
            {
                // Each caller runs this check before creating any folder or file, so a rejected
                // path leaves nothing new on disk.
                throw new ArgumentException("path is outside the database folder", "o_path");
            }
        }

        // 設定值的部分
        public void write_setup(string op , string value)
        {
            // Updates one column of the single setup row (tag 0). op is spliced into the SQL as
            // the column name, so it has to be one of auto_login, save_id, save_ps, s_id or s_ps;
            // value is bound as a parameter.
            string v_path = db_local + "\\db" + "\\setup.db";
            // 建立資料庫
            if (check_db_exists(v_path) == false)
            {
                // Creating the file first guarantees the tag-0 row exists, so the UPDATE below
                // changes one row instead of none.
                init_setup_db();
            }

            SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();
            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";
            cn.ConnectionString = cs.ToString();
            cn.Open();

            cmd.Connection = cn;
            // tag is a varchar column with text affinity, so SQLite converts the numeric 0 to '0'
            // before comparing, and the row seeded by init_setup_db matches.
            string s = "UPDATE setup_db SET " + op + " = @value WHERE tag = 0 ";
            cmd.CommandText = s;// 傳送文字
            cmd.Parameters.AddWithValue("@value", value);
            cmd.ExecuteNonQuery();

            // 關閉
            cn.Close();
        }
        /// <summary>
        /// Reads one setup column named by op (spliced into the SQL as in write_setup) from the
        /// tag-0 row, creating setup.db with its defaults if it is missing. Returns the value from
        /// the last row read, or "" if no row matched.
        /// </summary>
        public string get_setup(string op)
        {
            string v_path = db_local + "\\db" + "\\setup.db";
            // 建立資料庫
            if (check_db_exists(v_path) == false)
            {
                init_setup_db();
            }

            string v_return = "";
            SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();
            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";
            cn.ConnectionString = cs.ToString();
            cn.Open();
            cmd.Connection = cn;

            string s = "SELECT " + op + " FROM setup_db where tag = '0'";
            cmd.CommandText = s;// 傳送文字
            SQLiteDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // Every seeded value is text, '0' for the three flags and '' for s_id and s_ps, so
                // GetString reads them directly.
                v_return = dr.GetString(0);
            }
            dr.Close();
            // 關閉
            cn.Close();
            return v_return;
        } 
        /// <summary>
        /// Builds setup.db from scratch: the db folder, the setup_db table, and one default row.
        /// write_setup and get_setup call it only when the file does not exist.
        /// </summary>
        public void init_setup_db()
        {

            // CreateFile makes only the file, so the parent db folder is created first.
            if (Directory.Exists(db_local + "\\db" ) == false)
            {
                Directory.CreateDirectory(db_local + "\\db");
            }
            string v_path = db_local + "\\db" +  "\\setup.db";

            // 建立資料庫
            SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteConnection.CreateFile(v_path);
           
            SQLiteCommand cmd = new SQLiteCommand();

            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";

            cn.ConnectionString = cs.ToString();

            cn.Open();

            cmd.Connection = cn;
            // 製作資料表
            string s = "CREATE TABLE setup_db(tag varchar(10), auto_login varchar(10),save_id varchar(10),save_ps varchar(10),s_id varchar(30),s_ps varchar(30))";
            cmd.CommandText = s;// 傳送文字
            cmd.ExecuteNonQuery();
            // Seeds that row: tag '0', auto_login, save_id and save_ps set to '0', and s_id and
            // s_ps empty.
            s = "INSERT INTO setup_db VALUES('0', '0', '0', '0', '', '')";
            cmd.CommandText = s;// 傳送文字
            cmd.ExecuteNonQuery();
            cn.Close();

        }
        // 資料庫初始化
        public void initialization_db()
        {
        }
        /// <summary>
        /// Returns false for every table name without opening any database.
        /// </summary>
        public Boolean check_table_exists(string table_name)
        {
            return false;
        }

        // 關於訊息
        // 取得訊息
        public string get_msg_counter(string login_id, string check_id)
        {
            // Reads the counter text for check_id from the login's messages_counter.db. Returns ""
            // when no row matches. It creates neither the file nor the table, so it expects
            // init_counter_db to have run for this login.
            string v_path = db_local + "\\db\\" + login_id + "\\messages_counter.db";

            SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();
            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";
            cn.ConnectionString = cs.ToString();
            cn.Open();

            cmd.Connection = cn;
            String s = "SELECT counter FROM msg_counter WHERE id = @id";
            cmd.CommandText = s;// 傳送文字
            cmd.Parameters.AddWithValue("@id", check_id);
            SQLiteDataReader dr = cmd.ExecuteReader();
            string v_return_string = "";
            // If several rows share the id, the value from the last one read is returned.
            while (dr.Read())
            {
                v_return_string = dr.GetString(0);
            }
            dr.Close();
            cn.Close();
            return v_return_string;
        }
        // 更新讀取的部分
        public void set_msg_counter(string login_id, string check_id, string counter)
        {
            // Overwrites the counter text for check_id. When no row has that id the UPDATE changes
            // nothing, so init_counter_db has to add the row first. SQLite does not enforce
            // varchar(3), so longer strings are stored whole.
            string v_path = db_local + "\\db\\" + login_id + "\\messages_counter.db";

            SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();
            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";
            cn.ConnectionString = cs.ToString();
            cn.Open();

            cmd.Connection = cn;
            string s = "UPDATE msg_counter SET counter = @counter WHERE id = @id";
            cmd.CommandText = s;// 傳送文字
            cmd.Parameters.AddWithValue("@counter", counter);
            cmd.Parameters.AddWithValue("@id", check_id);
            cmd.ExecuteNonQuery();
            cn.Close();
        }
        // 初始化 counter
        public void init_counter_db(string login_id, string check_id)
        {
            // Ensures the login's counter file has a row for check_id, starting at '0'. On first
            // use it creates the folder, file, table and that row. Otherwise it scans every stored
            // id and inserts only when check_id is absent, so repeated calls add no duplicates.
            string v_path = db_local + "\\db\\" + login_id + "\\messages_counter.db";
            
            //判斷資料庫有無存在
            if (check_db_exists(v_path) == false)
            {
            
                // Each login gets its own folder under db; it is created here only when the
                // counter file is new.
                if (Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false)
                {
                    Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
                }

                // 建立資料庫
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteConnection.CreateFile(v_path);

                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();

                cn.Open();

                cmd.Connection = cn;
                // 製作資料表
                string s = "CREATE TABLE msg_counter(id varchar(30),counter varchar(3))";
                cmd.CommandText = s;// 傳送文字
                cmd.ExecuteNonQuery();

                s = "INSERT INTO msg_counter VALUES(@id,'0')";
                cmd.CommandText = s;// 傳送文字
                cmd.Parameters.AddWithValue("@id", check_id);
                cmd.ExecuteNonQuery();
                cn.Close();
            }
            else
            {
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
                cn.ConnectionString = cs.ToString();
                cn.Open();

                cmd.Connection = cn;
                // Reads every id and compares them in C# with ordinal, case-sensitive ==, so "Ab"
                // and "ab" count as different ids.
                string s = "SELECT id FROM msg_counter";
                cmd.CommandText = s;// 傳送文字
                SQLiteDataReader dr = cmd.ExecuteReader();
                Boolean v_check_user_id = false;
                while (dr.Read())
                {
                    if (dr.GetString(0) == check_id)
                        v_check_user_id = true;
                }
                dr.Close(); 
                
                // The reused command has no parameters until this point, so @id is the only one
                // bound to the insert.
                if(v_check_user_id == false){
                    s = "INSERT INTO msg_counter VALUES(@id,'0')";
                    cmd.CommandText = s;// 傳送文字
                    cmd.Parameters.AddWithValue("@id", check_id);
                    cmd.ExecuteNonQuery();
                }

                cn.Close();
            }
        }

        /// <summary>
        /// Empties the group message file for chat_id by dropping and recreating table_msg,
        /// creating the folder and file if needed. Every stored message for that group is lost.
        /// </summary>
        public void drop_table_group(string login_id, string chat_id)
        {
            string v_path = db_local + "\\db" + "\\" + login_id + "\\" + chat_id + "_msg_group.db";
            // Validated before any directory or file is created.
            check_db_path(login_id, v_path);
           
            //判斷資料庫有無存在
            if (check_db_exists(v_path) == false)
            {

                if (Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false)
                {
                    Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
                }

                // 建立資料庫
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteConnection.CreateFile(v_path);

                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();

                cn.Open();

                // The file was just created and has no table yet, so the guard lets the drop
                // succeed before the create.
                string sql = "drop table if exists table_msg";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;

                cmd.ExecuteNonQuery();

                sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text )";
                cmd.CommandText = sql;// 傳送文字
                cmd.ExecuteNonQuery();
                cn.Close();
            }
            else
            {
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteCommand cmd = new SQLiteCommand();
                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
                cn.ConnectionString = cs.ToString();
                cn.Open();
                string sql = "drop table table_msg";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();

                // Same seven text columns in the same order used by every message file.
                // get_data_sqlite_group reads them by position 0 to 6.
                sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text) " ;
                cmd.CommandText = sql;// 傳送文字
                cmd.ExecuteNonQuery();
                cn.Close();
            }
        }

        /// <summary>
        /// Same reset as drop_table_group, but for the one-to-one file. Only the suffix differs:
        /// chat "c7" maps to c7_msg.db here and to c7_msg_group.db there.
        /// </summary>
        public void  drop_table(string login_id, string chat_id)
        {
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" + chat_id + "_msg.db";
	        check_db_path(login_id, v_path);
           
	        //判斷資料庫有無存在
	        if (check_db_exists(v_path) == false)
	        {
	
		        if( Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false){
			        Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
             	}
		
		        // 建立資料庫
		        SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
				SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
               
                cn.ConnectionString = cs.ToString();
               
                cn.Open();
	
		        // The guard lets the drop succeed on a fresh file that has no table yet.
		        string sql = "drop table if exists table_msg";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;

                cmd.ExecuteNonQuery();

                 // 製作資料表
                sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text )";
                cmd.CommandText = sql;// 傳送文字
                cmd.ExecuteNonQuery();
                cn.Close();
	        }else{
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteCommand cmd = new SQLiteCommand();
                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
                cn.ConnectionString = cs.ToString();
                cn.Open();
                string sql = "drop table table_msg";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();
                 // 製作資料表
                sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text) ";
                cmd.CommandText = sql;// 傳送文字
                cmd.ExecuteNonQuery();
                cn.Close();
	        }
        }

        // 群聊 加訊息
        public void add_new_msg_group(string login_id, string room_id, string from, string speaker, string msg, string json_msg, string ref_mid, string type, string ts)
        {
	        // Every new message is stored with an empty status, and nothing in this class updates
	        // that column afterwards.
	        string v_msg_status = "";

	        // room_id alone selects the file. The speaker is written into the id column, so one
	        // group file holds lines from many speakers.
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" + room_id + "_msg_group.db";
	        // Runs before the existence check, so a room_id that resolves outside the login's
	        // folder throws before any folder or file is made.
	        check_db_path(login_id, v_path);
           
	        //判斷資料庫有無存在
	        if (check_db_exists(v_path) == false)
	        {
		        if( Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false){
			        Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
		        }
		
		        // 建立資料庫
		        SQLiteConnection cn = new SQLiteConnection();
		        SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
				SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();
			
                cn.Open();
	
		        // 製作資料表
		        string sql = "CREATE TABLE table_msg(id text, msg text,ts text,json_msg text,ref_mid text,msg_status text,type text )";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();

                sql = "insert into table_msg values(@id,@msg,@ts,@json_msg,@ref_mid,@msg_status,@type)";

              
                // Parameter order matches the column order. The speaker goes to @id and the fixed
                // empty status to @msg_status.
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",speaker),
                    new SQLiteParameter("@msg",msg),
                    new SQLiteParameter("@ts",ts),
                    new SQLiteParameter("@json_msg",json_msg),
                    new SQLiteParameter("@ref_mid",ref_mid),
                    new SQLiteParameter("@msg_status",v_msg_status),
                    new SQLiteParameter("@type",type)
                };

                cmd.CommandText = sql;
                // The command had no earlier parameters, so these seven are the full set bound to
                // the insert.
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
                cn.Close();

	        }
		    else
		    {
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
		        cs.DataSource = v_path;
		        cs.Password = "DB_PASSWORD";
		        cn.ConnectionString = cs.ToString();

                cn.Open();
		        // Existing file: assumes table_msg is present and inserts one row with the same
		        // seven values as the new-file branch.
		        string sql = "insert into table_msg values(@id,@msg,@ts,@json_msg,@ref_mid,@msg_status,@type)";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",speaker),
                    new SQLiteParameter("@msg",msg),
                    new SQLiteParameter("@ts",ts),
                    new SQLiteParameter("@json_msg",json_msg),
                    new SQLiteParameter("@ref_mid",ref_mid),
                    new SQLiteParameter("@msg_status",v_msg_status),
                    new SQLiteParameter("@type",type)
                };
                
                // A fresh command bound to the open connection, carrying only this insert and its
                // parameters.
                SQLiteCommand cmd = new SQLiteCommand(sql, cn);
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
                cn.Close();

	        }
        }

        // 個人加訊息
        public void add_new_msg(string login_id, string from, string speaker, string msg,
        string json_msg, string ref_mid, string type, string ts)
        {
	        // Appends one message to the one-to-one file chosen by from, creating the folder, file
	        // and table on first use. Each row stores speaker as its id, so one file can hold
	        // lines from several speakers.
	        string v_msg_status = "";
	
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" +from + "_msg.db";
	        // A from value containing ".." that resolves outside the login's folder throws here,
	        // before the disk is touched.
	        check_db_path(login_id, v_path);
           
	        //判斷資料庫有無存在
	        if (check_db_exists(v_path) == false)
	        {
		        if( Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false){
			        Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
		        }
		
		        // 建立資料庫
		        SQLiteConnection cn = new SQLiteConnection();
		        SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
				SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();
			
                cn.Open();
	
		        // 製作資料表
		        string sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text)";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();

                sql = "insert into table_msg values(@id,@msg,@ts,@json_msg,@ref_mid,@msg_status,@type)";

                // ts is stored as given and is not used to order the rows on reading.
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",speaker),
                    new SQLiteParameter("@msg",msg),
                    new SQLiteParameter("@ts",ts),
                    new SQLiteParameter("@json_msg",json_msg),
                    new SQLiteParameter("@ref_mid",ref_mid),
                    new SQLiteParameter("@msg_status",v_msg_status),
                    new SQLiteParameter("@type",type)
                };
               
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
                cn.Close();
	        }
		    else
		    {
		        SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
		        cs.DataSource = v_path;
		        cs.Password = "DB_PASSWORD";
		        cn.ConnectionString = cs.ToString();

                cn.Open();
				
		        // For an existing file, only the insert runs; the table is expected to be there
		        // already.
		        String sql = "insert into table_msg values(@id,@msg,@ts,@json_msg,@ref_mid,@msg_status,@type)";
                
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",speaker),
                    new SQLiteParameter("@msg",msg),
                    new SQLiteParameter("@ts",ts),
                    new SQLiteParameter("@json_msg",json_msg),
                    new SQLiteParameter("@ref_mid",ref_mid),
                    new SQLiteParameter("@msg_status",v_msg_status),
                    new SQLiteParameter("@type",type)
                };

                SQLiteCommand cmd = new SQLiteCommand(sql, cn);
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
                cn.Close();

	        }
        }

        /// <summary>
        /// Creates the login's map_data.db with an empty table_map when the file is missing, and
        /// does nothing when it exists. The map setters and get_map call it first, so they can rely
        /// on the table.
        /// </summary>
        public void init_map(String login_id)
        {
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\"  + "map_data.db";
           
	        //判斷資料庫有無存在
	        if (check_db_exists(v_path) == false)
	        {

		        // The login folder may not exist yet if no other per-login file has been created.
		        if(Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false){
			        Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
		        }
		
		        // 建立資料庫
		        SQLiteConnection cn = new SQLiteConnection();
		        SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
				SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();
	
                cn.Open();
	
		        // 製作資料表
		        string sql = "CREATE TABLE table_map"
			        + "(id varchar(30),pic_str text,lat text,lon text)";
                // table_map holds one text row per id: pic_str, lat and lon, all of which start
                // empty when added by set_map_pic or get_map.
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();
                cn.Close();
	        }
        }
        /// <summary>
        /// Stores pic_str for id, inserting a blank row first when the id is not in table_map yet.
        /// After the call the id has a row carrying the new picture text.
        /// </summary>
        public void set_map_pic(String login_id, String id, String pic_str)
        {
	        // 初始化一下
	        init_map(login_id);
        
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" + "map_data.db";
   
			SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();

            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";

            cn.ConnectionString = cs.ToString();

            cn.Open();

            cmd.Connection = cn;
	        
	        // Reads every id and compares them in C# with case-sensitive == to decide whether an
	        // insert is needed.
	        string s = "SELECT id FROM table_map";
	        cmd.CommandText = s;// 傳送文字
	        SQLiteDataReader dr = cmd.ExecuteReader();
	        Boolean v_check_user_id = false;

	        while (dr.Read())
	        {
		        if(dr.GetString(0) == id)
                    v_check_user_id = true;

	        }
	        // The reader is closed before the next command runs on the same connection.
	        dr.Close();
	        if(v_check_user_id == false){
		
		        s = "insert into table_map values(@id,@pic_str,@lat,@lon)";
                
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",id),
                    new SQLiteParameter("@pic_str",""),
                    new SQLiteParameter("@lat",""),
                    new SQLiteParameter("@lon","")
                };

                // A fresh command, so only the four insert parameters are bound.
                cmd = new SQLiteCommand(s, cn);
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
	        }
	
	        // Runs in both cases, so a newly inserted blank row gets its pic_str immediately.
	        s = "UPDATE table_map SET pic_str = @pic_str WHERE id = @id ";
            SQLiteParameter[] parameters2 = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",id),
                    new SQLiteParameter("@pic_str",pic_str)
                };

            cmd = new SQLiteCommand(s, cn);
            cmd.Parameters.AddRange(parameters2);
            cmd.ExecuteNonQuery();

            cn.Close();
        }

        /// <summary>
        /// Updates lat and lon for id with two UPDATE statements. It inserts nothing, so an id that
        /// neither set_map_pic nor get_map has added is left without a row and both updates change
        /// nothing.
        /// </summary>
        public void set_map_loc(String login_id, String id, String lat, String lon)
        {
	        // 初始化一下
	        init_map(login_id);
        
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" + "map_data.db";
   

			SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();

            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";

            cn.ConnectionString = cs.ToString();

            cn.Open();

            cmd.Connection = cn;
        
	        string s = "UPDATE table_map SET lat = @lat WHERE id = @id ";
            SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",id),
                    new SQLiteParameter("@lat",lat)
                };

            // Each statement gets a new command, so the @lat and @lon parameter sets never mix.
            cmd = new SQLiteCommand(s, cn);
            cmd.Parameters.AddRange(parameters);
            cmd.ExecuteNonQuery();

            s = "UPDATE table_map SET lon = @lon WHERE id = @id ";
            parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",id),
                    new SQLiteParameter("@lon",lon)
                };

            cmd = new SQLiteCommand(s, cn);
            cmd.Parameters.AddRange(parameters);
            cmd.ExecuteNonQuery();

            cn.Close();
        }
        /// <summary>
        /// Returns the stored row for id, or a map_data with empty pic_str, lat and lon. When the
        /// id is absent it also inserts that blank row, so a later set_map_loc finds a row to
        /// update.
        /// </summary>
        public map_data get_map(String login_id, String id)
        {
            map_data return_data = new map_data();
	        // Preset values are what the caller receives whenever no row is read.
	        return_data.id = id;
	        return_data.pic_str = "";
	        return_data.lat = "";
	        return_data.lon = "";

	        // Guarantees the file and table exist before the scan below.
	        init_map(login_id);
	        
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" + "map_data.db";

	        SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();
            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";
            cn.ConnectionString = cs.ToString();
            cn.Open();
            cmd.Connection = cn;

	        string s = "SELECT id FROM table_map";
	        cmd.CommandText = s;// 傳送文字
	        SQLiteDataReader dr = cmd.ExecuteReader();
            
	        bool v_check_user_id = false;
	        while (dr.Read())
	        {
		        if(dr.GetString(0) == id){
			        v_check_user_id = true;
		        }
	        }
	        dr.Close();

	        // 找到id 
	        if(v_check_user_id)
	        {
	
		        // This reuses cmd. Its parameter list is still empty from the id scan, so @id is
		        // the only parameter bound.
		        s = "SELECT * FROM table_map WHERE id = @id";
		        cmd.CommandText = s;// 傳送文字
		        cmd.Parameters.AddWithValue("@id", id);
		        dr = cmd.ExecuteReader();
		        while (dr.Read())
		        {
			        // Positions 0 to 3 follow the table_map column order: id, pic_str, lat, lon.
			        return_data.id = dr.GetString(0);
			        return_data.pic_str = dr.GetString(1);
			        return_data.lat = dr.GetString(2);
			        return_data.lon = dr.GetString(3);
		        }
		        dr.Close();
		        cn.Close();
		        return return_data;
	        }
            else if (v_check_user_id == false)
            {
		        // The inserted blank row matches the blank values being returned.
		        s = "insert into table_map values(@id,@pic_str,@lat,@lon)";
                // 新增id
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@id",id),
                    new SQLiteParameter("@pic_str",""),
                    new SQLiteParameter("@lat",""),
                    new SQLiteParameter("@lon","")
                };

                cmd = new SQLiteCommand(s, cn);
                cmd.Parameters.AddRange(parameters);
                cmd.ExecuteNonQuery();
		        cn.Close();
                return return_data;
	        }
            else
            {
		        cn.Close();
		        return return_data;
	        }
        }

        /// <summary>
        /// Returns the saved map view from map_save.db. On first use it creates the file with a
        /// single 'loc' row and returns those seeded values with zoom 15.
        /// </summary>
        public  loc get_last_loc(String login_id)
        {
	        loc return_data = new loc();
	
	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" +   "map_save.db";
            string s = "";
	        if (check_db_exists(v_path) == false)
	        {

		        // The login folder is created if no earlier per-login file made it.
		        if(Directory.Exists(db_local + "\\db" + "\\" + login_id ) == false){
			        Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id );
		        }
		
		        // 建立資料庫
		        SQLiteConnection cn = new SQLiteConnection();
		        SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
				SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();
			
                cn.Open();
	
		        // 製作資料表
		        s = "CREATE TABLE table_last_loc(tag text, lat text, lon text, zoom text )";
                cmd.CommandText = s;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();

                // Seeds the one row that set_last_loc later updates; without it those updates
                // would change nothing.
                s = "INSERT INTO table_last_loc VALUES( 'loc','22.613531','120.304118','15' )";
                cmd.CommandText = s;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();
                
		        cn.Close();
		        // Returns the same values just seeded, so the first call and later reads agree
		        // until set_last_loc runs.
		        return_data.zoom = 15;
		        return_data.lat = "22.613531";
		        return_data.lon = "120.304118";
		        cn.Close();
		        return return_data;
	        }
            else
            {
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteCommand cmd = new SQLiteCommand();
                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
                cn.ConnectionString = cs.ToString();
                cn.Open();

                // Selects the 'loc' row; its columns are read by position: tag 0, lat 1, lon 2,
                // zoom 3.
                s = "SELECT * FROM table_last_loc where tag = 'loc'";
                cmd.CommandText = s;// 傳送文字
                cmd.Connection = cn;

                SQLiteDataReader dr = cmd.ExecuteReader();
		        while (dr.Read())
		        {
			        return_data.lat = dr.GetString(1);
			        return_data.lon = dr.GetString(2);
			        // zoom is stored as text and parsed back. For example '15' becomes 15, while
			        // non-numeric text makes Convert.ToInt16 throw a FormatException.
			        return_data.zoom = Convert.ToInt16(dr.GetString(3));
		        }
		        dr.Close();
		        cn.Close();

		        return return_data;
	        }
        }
        /// <summary>
        /// Overwrites lat, lon and zoom of the 'loc' row. It creates nothing, so get_last_loc must
        /// already have created map_save.db and seeded the row.
        /// </summary>
        public void set_last_loc(String login_id, String lat, String lon , int zoom)
        {

	        string v_path = db_local + "\\db" + "\\" + login_id + "\\" +   "map_save.db";
   

            SQLiteConnection cn = new SQLiteConnection();
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            SQLiteCommand cmd = new SQLiteCommand();
            cs.DataSource = v_path;
            cs.Password = "DB_PASSWORD";
            cn.ConnectionString = cs.ToString();
            cn.Open();

            cmd.Connection = cn;
          
	        string s = "UPDATE table_last_loc " +
			        " SET lat = @lat WHERE tag = 'loc' " ;

            cmd.CommandText = s;// 傳送文字
            // lat is bound as a parameter, so any text is stored as given.
            cmd.Parameters.AddWithValue("@lat", lat);
            cmd.ExecuteNonQuery();

            s = "UPDATE table_last_loc " +
                    " SET lon = @lon WHERE tag = 'loc' ";
            cmd.CommandText = s;// 傳送文字
            // Cleared so the command carries only the one parameter this statement names.
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@lon", lon);
            cmd.ExecuteNonQuery();

            // The int is written into the SQL text inside double quotes. Since there is no column
            // of that name, SQLite reads it as a string: zoom 15 stores '15', which get_last_loc
            // parses back.
            s = "UPDATE table_last_loc " +
                    " SET zoom = \"" + zoom + "\" WHERE tag = 'loc' ";
            cmd.CommandText = s;// 傳送文字
            cmd.Parameters.Clear();
            cmd.ExecuteNonQuery();
	
            cn.Close();
        }

        // 取得 對話紀錄 群組
        public List<sqlite_data> get_data_sqlite_group(String login_id, String from)
        {

            // 取得對話
            List<sqlite_data> v_return = new List<sqlite_data>();

            // Reads every row of the group file for from into sqlite_data objects, in the order
            // SQLite returns them (there is no ORDER BY). If the file is missing, it is created
            // with an empty table and an empty list is returned.
            string v_path = db_local + "\\db" + "\\" + login_id + "\\" + from + "_msg_group.db";
            // A from value that resolves outside the login's folder throws before any folder or
            // file is created.
            check_db_path(login_id, v_path);

            //判斷資料庫有無存在
            if (check_db_exists(v_path) == false)
            {
                if (Directory.Exists(db_local + "\\db" + "\\" + login_id) == false)
                {
                    Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id);
                }

                // 建立資料庫
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();

                cn.Open();

                // 製作資料表
                string sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text )";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();

                cn.Close();
            }
            else
            {
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
                cn.ConnectionString = cs.ToString();

                cn.Open();

                // 先收到聊天訊息
                string sql = "SELECT * FROM table_msg";
                cmd.Connection = cn;
                cmd.CommandText = sql;// 傳送文字
               
                SQLiteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    sqlite_data return_data = new sqlite_data();
                    // id holds the speaker that add_new_msg_group wrote, and msg maps to the
                    // message field.
                    return_data.id = dr.GetString(0);
                    return_data.message = dr.GetString(1);
                    return_data.ts = dr.GetString(2);
                    return_data.json_msg = dr.GetString(3);
                    return_data.ref_mid = dr.GetString(4);
                    return_data.msg_status = dr.GetString(5);
                    return_data.type = dr.GetString(6);
                    v_return.Add(return_data);
                }
                dr.Close();
                cn.Close();
                return v_return;
            }

            // Reached only after the create branch, and returns the empty list.
            return v_return;
        }

        // 取得 對話紀錄 個人
        public List<sqlite_data> get_data_sqlite(String login_id, String from)
        {

            // 取得對話
            List<sqlite_data> v_return = new List<sqlite_data>();

            string v_path = db_local + "\\db" + "\\" + login_id + "\\" + from + "_msg.db";
            // Path validation happens before the existence check, so a rejected from creates
            // nothing.
            check_db_path(login_id, v_path);

            //判斷資料庫有無存在
            if (check_db_exists(v_path) == false)
            {
                if (Directory.Exists(db_local + "\\db" + "\\" + login_id) == false)
                {
                    Directory.CreateDirectory(db_local + "\\db" + "\\" + login_id);
                }

                // 建立資料庫
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                SQLiteConnection.CreateFile(v_path);
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";

                cn.ConnectionString = cs.ToString();

                cn.Open();

                // 製作資料表
                string sql = "CREATE TABLE table_msg(id text,msg text,ts text,json_msg text,ref_mid text,msg_status text,type text )";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                cmd.ExecuteNonQuery();

                cn.Close();
            }
            else
            {
                SQLiteConnection cn = new SQLiteConnection();
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
               
                SQLiteCommand cmd = new SQLiteCommand();

                cs.DataSource = v_path;
                cs.Password = "DB_PASSWORD";
                cn.ConnectionString = cs.ToString();

                cn.Open();

                // 先收到聊天訊息
                string sql = "SELECT * FROM table_msg";
                cmd.CommandText = sql;// 傳送文字
                cmd.Connection = cn;
                SQLiteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    sqlite_data return_data = new sqlite_data();
                    // Positions 0 to 6 follow the table_msg column order: id, msg, ts, json_msg,
                    // ref_mid, msg_status, type.
                    return_data.id = dr.GetString(0);
                    return_data.message = dr.GetString(1);
                    return_data.ts = dr.GetString(2);
                    return_data.json_msg = dr.GetString(3);
                    return_data.ref_mid = dr.GetString(4);
                    return_data.msg_status = dr.GetString(5);
                    return_data.type = dr.GetString(6);
                    v_return.Add(return_data);
                }
                dr.Close();
                cn.Close();
                return v_return;
            }

            // Reached only when the file was just created, and returns the empty list.
            return v_return;
        }

    }

}
