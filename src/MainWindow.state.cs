/*
 * Keeps the window's shared state as static fields of the partial MainWindow class: the culture
 * tag, an HTTP helper, string-keyed lookup tables, user and group id strings paired with bool
 * flags, geo message time parts, two wait handles, a SQL helper and a GDI import. Being static,
 * each field has one copy shared by every MainWindow instance and every thread, set up once when
 * the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using GMap.NET.MapProviders;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;

namespace LandeVik
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Read once at type initialization and lowercased, so a culture of zh-TW gives "zh-tw"; a
        /// culture change later in the run is not picked up.
        /// </summary>
        public static string lang = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag.ToLower();
        /// <summary>
        /// A single instance created at type initialization and shared by all code that reads this
        /// field.
        /// </summary>
        public static LIB_HTTP.http_lib solvirio_net = new LIB_HTTP.http_lib();
        public static Dictionary<string, string> id_info = new Dictionary<string, string>();
        public static Dictionary<string, int> table = new Dictionary<string, int>();
        public static Dictionary<string, string> table_pic = new Dictionary<string, string>();
        public static Dictionary<string, int> group_table = new Dictionary<string, int>();
        public static Dictionary<string, int> mgs_counter = new Dictionary<string, int>();
        /// <summary>
        /// List&lt;T&gt; and Dictionary&lt;TKey,TValue&gt; are not synchronized, so threads
        /// touching these collections at the same time need their own locking.
        /// </summary>
        public static List<user_heart> user_heart_inf = new List<user_heart>();

        public class user_pic_data
        {
            public string pic_str;
            public string id;
        }
        public static List<user_pic_data> user_pic = new List<user_pic_data>();
        public class user_heart
        {
            public string heart;
            public string id;
        }
        public class user_list
        {
            public Label list;
            public string ix;
        }
        public static bool relogin = false;
        /// <summary>
        /// Starts as an empty string rather than null, so string methods called on it before any
        /// assignment do not throw; the same holds for the other string fields here.
        /// </summary>
        public static string add_user = "";
        public static string del_user = "";
        public static string close_user = "";
        public static string open_user = "";
        public static string login_id = "";
        public static bool close_all = false;

        public static string chat_id = "";
        public static string chat_server = "";
        public static string choose = "";
        public static int megs = 0;
        public static string tmp_chat_string = "";

        public static string mod = "chat";
        public static bool add_user_check = false;
        public static bool del_user_check = false;
        public static bool close_user_check = false;
        public static bool open_user_check = false;

        public static string talk_page = "";
        public static string chat_way = "";


        /// <summary>
        /// Each group action keeps an id, a server string and a bool flag as separate fields, so
        /// writing all three is not atomic for another thread reading them.
        /// </summary>
        public static string add_group = "";
        public static string add_group_svr = "";
        public static bool add_group_check = false;

        public static string exit_group_id = "";
        public static string exit_group_svr = "";
        public static bool exit_group_check = false;

        public static string rename_group_id = "";
        public static string rename_group_svr = "";
        public static bool rename_group_check = false;

        public static string drag_user_id = "";
        public static bool drop_check = false;


        //訊息相關
        //----geo msg setting----
        public static bool debug = false;
        public static bool threading = true;
        public static bool set_geomsg = false;
        public static string geomsg_time_start = "";
        public static string geomsg_time_end = "";
        public static string geomsg_time_start_year = "";
        public static string geomsg_time_start_month = "";
        public static string geomsg_time_start_day = "";

        public static string geomsg_time_start_hour = "";
        public static string geomsg_time_start_min = "";
        public static string geomsg_time_end_month = "";
        public static string geomsg_time_end_day = "";

        public static string geomsg_time_end_hour = "";
        public static string geomsg_time_end_min = "";
        //----search-----

        public static bool trigger_search = false;
        /// <summary>
        /// Created unsignaled, so WaitOne blocks until Set is called; each Set releases one waiting
        /// thread and then resets by itself.
        /// </summary>
        public static EventWaitHandle _waitHandle1 = new AutoResetEvent(false);
        public static EventWaitHandle _waitHandle2 = new AutoResetEvent(false);

        public static int map_page = 0;
        public static string push_url = "";
        /// <summary>
        /// Built at type initialization, so a throwing constructor here surfaces as a
        /// TypeInitializationException on first use of MainWindow.
        /// </summary>
        public static SQL_LIB.sql_class sql_obj = new SQL_LIB.sql_class();
        /// <summary>Frees the GDI bitmap that GetHbitmap hands out once its BitmapSource is made.</summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
