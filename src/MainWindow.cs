/*
 * Runs the main chat-and-map window and the startup sequence behind it. The constructor allows one
 * copy of the program per executable path, hides itself and shows the login window. It then waits
 * in nested dispatcher frames and on _waitHandle1 before loading the contact and group lists, the
 * user's own details and the map positions. After that it starts comet_hook on a background
 * thread, which long-polls the push URL and hands each JSON reply to push_act on the UI thread.
 * push_act stores new messages, redraws the open conversation or counts unread ones. ParseChat and
 * deParseChat convert between text with ((NNNN)) emoticon codes and WPF paragraphs that hold
 * emoticon images.
 */
namespace LandeVik
{
    using System;
    using System.Net;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Windows.Shapes;

    using System.Data.SQLite;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using GMap.NET;
    using GMap.NET.WindowsPresentation;
    using SQL_LIB;
    using GifImageLib;
    using LIB_HTTP;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Held static so code outside the constructor can end the constructor's nested message
        /// loop by setting Continue to false; the constructor replaces it with a new frame each
        /// time it starts waiting.
        /// </summary>
        static public DispatcherFrame mframe; 
        public string db_local = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Row template with three fixed columns of 80, 300 and 80, set up in the constructor.
        /// </summary>
        Grid grid_tmp = new Grid();
        /// <summary>
        /// Row template with two fixed columns of 230 and 225, set up in the constructor.
        /// </summary>
        Grid grid_group_tmp = new Grid();
        /// <summary>
        /// Translucent blue 100 by 100 circle, styled in the constructor.
        /// </summary>
        Ellipse b = new Ellipse();
        public login_win login_win = new login_win();
        Paragraph p3 = new Paragraph();
        // The single-instance mutex lives as long as the window; a constructor local could be
        // collected and the mutex released while the program still runs.
        Mutex mtex = null;
        
        private Double[] table_geo={ 0.0,1386.53205338093,1370.89743186027,1355.42961015844,1340.12220910923,1324.96905679675,1309.96417708944,1295.10177876268,1280.37624518374,1265.78212451598,1251.31412039221,1236.96708303816,1222.73600079958,1208.61599203172,1194.60229735791,1180.69027221505,1166.87537971609,1153.15318374627,1139.51934232589,1125.96960117176,1112.49978746327,1099.10580375993,1085.78362209765,1072.52927819113,1059.33886575172,1046.20853091284,1033.13446668378,1020.1129074915,1007.14012373403,994.212416333005,981.326111290994,968.477554188825,955.663104632004,942.879130625174,930.122002803297,917.388088549505,904.673745931944,891.975317435215,879.289123450453,866.611455502095,853.938569128593,841.266676415676,828.591938098301,815.910455173649,803.218259982711,790.511306650012,777.785460836402,765.036488652942,752.260044699431,739.451659034373,726.60672295858,713.720473460434,700.787976094568,687.804106083459,674.763527386641,661.660669405775,648.489700966828,635.244501139388,621.918626381038,608.505273363473,594.997236746038,581.386860971562,567.665984980749,553.825878459338,539.857167972389,525.749750811695,511.49269398792,497.074114961262,482.481039873612,467.699233736471,452.712995375813,437.504907618198,422.055529978183,406.343016598112,390.34263558944,374.026156465649,357.361057883595,340.309486059842,322.826859468489,304.859959194717,286.344249539636,267.20000710946,247.326530583885,226.593105960494,204.824150897926,181.773097707488,157.0722144562,130.123412213418,99.8108002482801,63.4334006261858,0.0};
        public MainWindow()
        {
            InitializeComponent();

            bool instanceCountOne = false;
            try
            {
                // Mutex names may not contain a backslash except after the Global\ prefix, so the
                // executable's full path has its separators replaced, e.g. C:\App\x.exe becomes
                // C:_App_x.exe. The Global\ prefix makes the name visible across sessions.
                var appGuid = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Replace(System.IO.Path.DirectorySeparatorChar, '_');
                // instanceCountOne comes back true only when this process created the mutex, which
                // means no other copy from the same path is running.
                mtex = new Mutex(true, @"Global\" + appGuid, out instanceCountOne);
                if (instanceCountOne == false)
                {
                    // A second copy closes both windows and returns before any other setup runs.
                    this.login_win.Close();
                    this.Close();
                    return;
                }

            }
            catch
            {
                // Any failure to read the module path or create the mutex also aborts startup.
                this.login_win.Close();
                this.Close();
                return;
            }

            // Any language other than the two Chinese variants falls back to "en-us" before
            // LoadLanguage, which keeps lang in three known values.
            if (lang!="zh-tw" && lang!="zh-cn")
                lang = "en-us";
            LoadLanguage();

            richTextBox2.Document.LineHeight = 0.3;
            richTextBox2.Document.Blocks.Clear();
            // Replaces the default context menu. Copy and cut act on richTextBox2, and paste
            // inserts only plain text.
            ContextMenu cm = new ContextMenu();
            MenuItem mi_copy = new MenuItem();
            mi_copy.Header = this.FindResource("main-copy") as string;
            mi_copy.Click += new RoutedEventHandler(r_copy);
            cm.Items.Add(mi_copy);
            MenuItem mi_cut = new MenuItem();
            mi_cut.Header = this.FindResource("main-cut") as string;
            mi_cut.Click += new RoutedEventHandler(r_cut);
            cm.Items.Add(mi_cut);
            MenuItem mi_paste = new MenuItem();
            mi_paste.Header = this.FindResource("main-paste") as string;
            mi_paste.Click += new RoutedEventHandler(r_Paste);
            cm.Items.Add(mi_paste);
            richTextBox2.ContextMenu = cm;
            b.Opacity = 0.3;
            b.Stroke = Brushes.Blue;
            b.StrokeThickness = 2;
            b.Fill = (Brush)new BrushConverter().ConvertFrom("#FF067AC4");
            b.Height = 100;
            b.Width = 100;
            // MainMap2 is limited to zoom levels 10 through 15, and wheel zooming centres on the
            // mouse position.
            MainMap2.MaxZoom = 15;
            MainMap2.MinZoom = 10;
            MainMap2.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;

            GridLength height1 = new GridLength(80);
            GridLength height2 = new GridLength(300);
            GridLength height3 = new GridLength(80);
            ColumnDefinition rd_tmp1 = new ColumnDefinition();
            rd_tmp1.Width = height1;
            ColumnDefinition rd_tmp2 = new ColumnDefinition();
            rd_tmp2.Width = height2;
            ColumnDefinition rd_tmp3 = new ColumnDefinition();
            rd_tmp3.Width = height3;
            grid_tmp.ColumnDefinitions.Add(rd_tmp1);
            grid_tmp.ColumnDefinitions.Add(rd_tmp2);
            grid_tmp.ColumnDefinitions.Add(rd_tmp3);

            GridLength g_height1 = new GridLength(230);
            GridLength g_height2 = new GridLength(225);
            ColumnDefinition g_rd_tmp1 = new ColumnDefinition();
            g_rd_tmp1.Width = g_height1;
            ColumnDefinition g_rd_tmp2 = new ColumnDefinition();
            g_rd_tmp2.Width = g_height2;
            grid_group_tmp.ColumnDefinitions.Add(g_rd_tmp1);
            grid_group_tmp.ColumnDefinitions.Add(g_rd_tmp2);

            LandeVik.login_win.first_time = true;
            this.login_win.Title = "LandeVik";
            // The main window stays hidden while the login window is in use.
            this.Visibility = System.Windows.Visibility.Hidden;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.login_win.Show();
            })
            );
            Debug.Print("new mframe");
            // PushFrame runs a nested message loop, so the login window stays responsive while the
            // constructor is blocked. The loop ends only when something sets mframe.Continue to
            // false.
            mframe = new DispatcherFrame();
            this.login_win.check_login();
            Dispatcher.PushFrame(mframe);
            Debug.Print("close? " + close_all + "");
            // close_all set during login means the user quit, so both windows close instead of
            // continuing startup.
            if (close_all == true)
            {
                mframe.Continue = false;
                this.login_win.Close();
                this.Close();
            }
            else
            {
                Debug.Print("end mframe");
                // Blocks the UI thread until _waitHandle1 is signalled; the steps below read
                // id_info and so need it in place.
                _waitHandle1.WaitOne();
                Debug.Print("end waitHandle1");
                DispatcherFrame mframe2 = new DispatcherFrame();
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // close_all is checked again because it may have been set while the thread
                    // waited.
                    if (close_all == true)
                    {
                        mframe.Continue = false;
                        this.login_win.Close();
                        this.Close();
                    }
                    else
                    {
                        Debug.Print("begin startMainWindow");
                        push_url = "http://" + id_info["push_domain"] + ":" + id_info["push_port"] + "/geosns/hook";
                        // The loading steps run in this order: contacts, groups, own details,
                        // heartbeat, then the map. A failure in the group list or own details
                        // shows a message and closes both windows.
                        clean_tree_list();
                        Debug.Print("end clean_tree_list");
                        try
                        {
                            clean_tree_group();
                        }
                        catch
                        {
                            MessageBox.Show("failing for getting  group list!");
                            this.login_win.Close();
                            this.Close();
                            return;
                        }
                        Debug.Print("end clean_tree_group");

                        try
                        {
                            reload_info();
                        }
                        catch
                        {
                            MessageBox.Show("failing for getting  myself information!");
                            this.login_win.Close();
                            this.Close();
                            return;
                        }
                        Debug.Print("end reload_info");
                        heart_load();
                        Debug.Print("end heart_load");
                        try
                        {
                            // MainMap is restored to the last zoom and centre saved for login_id.
                            // The lat and lon are stored as strings and parsed with double.Parse
                            // in the current culture.
                            MainMap.Zoom = sql_obj.get_last_loc(MainWindow.login_id).zoom;
                            MainMap.DragButton = System.Windows.Input.MouseButton.Left;
                            MainMap.Position = new GMap.NET.PointLatLng(double.Parse(sql_obj.get_last_loc(MainWindow.login_id).lat), double.Parse(sql_obj.get_last_loc(MainWindow.login_id).lon));


                            // MainMap2 always starts at zoom 14 on a fixed position.
                            MainMap2.Zoom = 14;
                            MainMap2.DragButton = System.Windows.Input.MouseButton.Left;
                            MainMap2.Position = new GMap.NET.PointLatLng(22.613531, 120.30411);
                            MainWindow.solvirio_net.get_renew_login();
                        }
                        catch
                        {
                            MessageBox.Show("unknow error happened");
                            this.login_win.Close();
                            this.Close();
                            return;
                        }
                        // threading is set before the thread starts so the first loop pass already
                        // polls. The thread is a background thread, so it does not keep the
                        // process alive after the windows close.
                        MainWindow.threading = true;
                        Thread push_thread = new Thread(comet_hook);
                        push_thread.IsBackground = true;
                        push_thread.Start();
                        mframe.Continue = false;
                        this.login_win.Visibility = System.Windows.Visibility.Hidden;
                        this.Visibility = System.Windows.Visibility.Visible;
                    }
                })
                );
                Debug.Print("new mframe");
                // A fresh frame is pushed, so the constructor keeps pumping messages and does not
                // return until this frame is ended through the static mframe.
                mframe = new DispatcherFrame();
                Dispatcher.PushFrame(mframe);
                Debug.Print("end mframe");
                Debug.Print("end waitHandle1");
                Debug.Print("push");
            }
        }
        
        /// <summary>
        /// Acts on richTextBox2 whichever control opened the menu.
        /// </summary>
        private void r_copy(object sender, EventArgs e)
        {
            richTextBox2.Copy();
        }
        /// <summary>
        /// Finds the RichTextBox the menu was opened on through PlacementTarget. It converts its
        /// first paragraph and the paragraph at the selection start back to text with deParseChat.
        /// It then shows that paragraph and the run lengths before both selection ends in message
        /// boxes.
        /// </summary>
        private void rr_copy(object sender, EventArgs e)
        {
            MenuItem current_mi = (MenuItem)sender;
            Paragraph p = ((current_mi.Parent as ContextMenu).PlacementTarget as RichTextBox).Document.Blocks.FirstBlock as Paragraph;
            string to_d = deParseChat(p);
            TextPointer xp1 = ((current_mi.Parent as ContextMenu).PlacementTarget as RichTextBox).Selection.Start;
            TextPointer xp2 = ((current_mi.Parent as ContextMenu).PlacementTarget as RichTextBox).Selection.End;
            MessageBox.Show(deParseChat(xp1.Paragraph));
            TextRange tr = new TextRange(xp1, xp2);
            MessageBox.Show(xp1.GetTextRunLength(System.Windows.Documents.LogicalDirection.Backward) + " " + xp2.GetTextRunLength(System.Windows.Documents.LogicalDirection.Backward));
        }
        private void r_cut(object sender, EventArgs e)
        {
            richTextBox2.Cut();
        }
        /// <summary>
        /// AppendText adds the clipboard text at the end of the document, not at the caret.
        /// </summary>
        private void r_Paste(object sender, EventArgs e)
        {
            if (Clipboard.ContainsText(TextDataFormat.Rtf))
            {
            }
            if (Clipboard.ContainsText(TextDataFormat.Text))
            {
                this.richTextBox2.AppendText(Clipboard.GetData(DataFormats.Text).ToString());
            }
        }
        /// <summary>
        /// Same conversion as deParseChat: runs become text, line breaks become "\n", and emoticon
        /// images become their ((code)) form.
        /// </summary>
        public string decopyChat(Paragraph p)
        {
            string temp = "";
            foreach (Inline i in p.Inlines)
            {
                Type type = i.GetType();
                if (type == typeof(LineBreak))
                {
                    temp += "\n";
                }
                else if (type == typeof(Run))
                {
                    Run r = (Run)i;
                    temp += r.Text;
                }

                else if (type == typeof(InlineUIContainer))
                {
                    InlineUIContainer conImage = (InlineUIContainer)i;
                    if (conImage.Child.GetType() == typeof(Image))
                    {
                        Image image = (Image)conImage.Child;
                        try
                        {
                            temp = temp + "((" + image.Name.Substring(1) + "))";
                        }
                        catch { }
                    }
                }
            }
            return temp;
        }
        /// <summary>
        /// Reverses ParseChat. Run text is kept as is, and a LineBreak becomes "\n". An Image
        /// inline becomes its Name minus the leading "n" wrapped in ((...)), e.g. Name "n1234"
        /// gives "((1234))". Other inline types are dropped, and an image whose Substring fails is
        /// left out.
        /// </summary>
        public string deParseChat(Paragraph p)
        {
            string temp = "";
            foreach (Inline i in p.Inlines)
            {
                Type type = i.GetType();
                if (type == typeof(LineBreak))
                {
                    temp += "\n";
                }
                else if (type == typeof(Run))
                {
                    Run r = (Run)i;
                    temp += r.Text;
                }

                else if (type == typeof(InlineUIContainer))
                {
                    InlineUIContainer conImage = (InlineUIContainer)i;
                    if (conImage.Child.GetType() == typeof(Image))
                    {
                        Image image = (Image)conImage.Child;
                        try
                        {
                            temp = temp + "((" + image.Name.Substring(1) + "))";
                        }
                        catch { }
                    }
                }
            }
            return temp;
        }

        public Paragraph ParseChat(string message)
        {
            int text_start = 0;
            Paragraph p = new Paragraph();
            string message_copy = message;
            List<int> all_span = new List<int>();
            List<string> all_span2 = new List<string>();

            // Matches a code of four or five digits in double parentheses. Matches never overlap,
            // so each match index is at or after text_start.
            Regex regex = new Regex(@"\(\((\d{4,5})\)\)");
            foreach (Match match in regex.Matches(message_copy))
            {
                all_span.Add(match.Index);
                all_span2.Add(match.Value);
            }
            int ii = 0;
            // all_span holds match positions and all_span2 the matched text; they are parallel
            // lists walked together through ii.
            foreach (int x in all_span)
            {
                Image i = new Image();
                string text_before = message_copy.Substring(text_start, x - text_start);
                Boolean done = false;
                string emo_code = "";
                // The match length tells the code width: 8 characters for "((dddd))" and 9 for
                // "((ddddd))". text_start is moved past the match before the try, so a failed load
                // still advances it.
                if (all_span2[ii].Length == 8)
                    text_start = x + 8;
                else
                    text_start = x + 9;
                try
                {
                    string s2 = "";
                    if (all_span2[ii].Length == 8)
                    {
                        emo_code = all_span2[ii].Substring(2, 4);
                        s2 = "pack://application:,,,/LandeVik;component/emo/eicon_" + emo_code + ".png";
                    }
                    else if (all_span2[ii].Length == 9)
                    {
                        emo_code = all_span2[ii].Substring(2, 5);
                        s2 = "pack://application:,,,/LandeVik;component/emo_new/eicon_" + emo_code + ".png";
                    }
                    BitmapImage bitmapImage = new BitmapImage(new Uri(s2));
                    i.Source = bitmapImage;
                    i.Height = 25;
                    i.Width = 25;
                    i.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    i.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    i.Margin = new Thickness(0, 0, 0, 0);
                    // A WPF Name cannot start with a digit, hence the "n" prefix that deParseChat
                    // strips again.
                    i.Name = "n" + emo_code;
                    done = true;
                }
                catch
                {
                    // If the bitmap cannot be created, the code is kept as literal text such as
                    // "((1234))", so deParseChat returns the same string.
                    done = false;
                    if (all_span2[ii].Length == 8)
                        emo_code = "((" + all_span2[ii].Substring(2, 4) + "))";
                    else if (all_span2[ii].Length == 9)
                        emo_code = "((" + all_span2[ii].Substring(2, 5) + "))";
                }
                
                
                p.Inlines.Add(new Run(text_before));
                
                if (done == true)
                    p.Inlines.Add(i);
                else
                    p.Inlines.Add(new Run(emo_code));
                ii++;
            }
            // Text after the last match is always added, so an empty message gives a paragraph
            // with one empty Run.
            string text_after = message_copy.Substring(text_start, message_copy.Length - text_start);
            
            p.Inlines.Add(new Run(text_after));
            
            return p;
        }
        public void main_close()
        {
            this.Close();
        }
        /// <summary>
        /// Loops forever on the push thread. Each request is a POST of the device and refresh
        /// tokens with Basic authorization built from the push_auth app setting. The 1,800,000 ms
        /// timeout, or 30 minutes, lets the server hold the request open until it has something to
        /// send.
        /// </summary>
        public void comet_hook()
        {
            while (true)
            {
                if (MainWindow.threading == true)
                {
                    Dictionary<string, string> par1 = new Dictionary<string, string>();
                    par1.Add("device_token", MainWindow.id_info["device_token"]);
                    par1.Add("ref_token", MainWindow.id_info["token"]);
                    string page = "";
                    try
                    {
                        HttpWebRequest req2 = (HttpWebRequest)WebRequest.Create(push_url);
                        req2.Timeout = 1800000;
                        req2.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(new ASCIIEncoding().GetBytes(System.Configuration.ConfigurationManager.AppSettings["push_auth"])));
                        req2.Method = "POST";
                        req2.ContentType = "application/x-www-form-urlencoded";
                        byte[] byteArray = null;
                        byteArray = Encoding.UTF8.GetBytes(solvirio_net.to_post_data(par1));
                        req2.ContentLength = byteArray.Length;
                        Stream dataStream = req2.GetRequestStream();
                        dataStream.Write(byteArray, 0, byteArray.Length);
                        dataStream.Close();
                        HttpWebResponse response2 = (HttpWebResponse)req2.GetResponse();
                        // On 200 OK the body is read here, and parsing happens on a separate
                        // thread so the next poll can start at once. A non-OK response is closed
                        // and the loop asks again.
                        if (response2.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader str = new StreamReader(response2.GetResponseStream()))
                                page = str.ReadToEnd();
                            Thread t_push = new Thread(
                            () =>
                            {
                                if (page != "")
                                {
                                    try
                                    {
                                        JObject child2 = JObject.Parse(page);
                                        if (child2 != null)
                                        {
                                            // Uses the "push" object when present, otherwise the
                                            // whole reply. geo_id "push" is added before the
                                            // object is handed to push_act on the UI thread at
                                            // ApplicationIdle priority. If geo_id already exists,
                                            // JObject.Add throws and the catch runs.
                                            if (child2.ContainsKey("push"))
                                            {
                                                JObject cc = child2["push"] as JObject;
                                                cc.Add("geo_id", "push");
                                                var action = new Action(() =>
                                                {
                                                    push_act(cc.ToString());
                                                });
                                                this.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, action);
                                            }
                                            else
                                            {
                                                JObject cc = child2 as JObject;
                                                cc.Add("geo_id", "push");
                                                var action = new Action(() =>
                                                {
                                                    push_act(cc.ToString());
                                                });
                                                this.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, action);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        push_act("");
                                    }
                                }
                            }
                            );
                            t_push.Start();
                        }
                        response2.Close();
                    }
                    catch
                    {
                        // Network or HTTP errors reach push_act as "", and the loop then retries
                        // straight away.
                        push_act("");
                    }
                }
            }
        }

        /// <summary>
        /// Handles one push of the hook: "msg" fetches the personal messages, "room" the new
        /// entries of that room's server. Each message is stored; the open chat is redrawn and
        /// any other one counted unread with its row refreshed. An invite joins the room and adds
        /// its row. "" (a connection problem, possibly off the UI thread) does nothing.
        /// </summary>
        public void push_act(string push)
        {
            if (push == "") return;
            JObject jo = JObject.Parse(push);
            // room_svr is read only for "room" pushes; for any other type it stays empty.
            string type = jo["type"].ToString(), room_svr = type == "room" ? jo["room_svr"].ToString() : "";
            List<string> unread = new List<string>();
            bool redraw = false;
            if (type == "msg")
            {
                foreach (http_lib.msg_data m in solvirio_net.msg_get(solvirio_net.ref_mid_get))
                {
                    if (m.type == "invite")
                    {
                        // The invite's "msg" field is itself a JSON string, so it is parsed a
                        // second time to get roomHost. Invites are neither stored nor counted as
                        // unread.
                        JObject invite = JObject.Parse(m.json_msg);
                        string room_id = invite["room_id"].ToString();
                        string host = JObject.Parse(invite["msg"].ToString())["roomHost"].ToString();
                        solvirio_net.get_chatroom_join(host, room_id);
                        // The row is added only for rooms not yet in group_table, so a repeated
                        // invite does not duplicate it.
                        if (!group_table.ContainsKey(room_id)) add_group_tree_list(host, room_id);
                        continue;
                    }
                    sql_obj.add_new_msg(login_id, m.from, m.from, m.text, m.json_msg, m.mid, m.type, m.ts);
                    // A "sendloc" message also records the sender's latitude and longitude as
                    // their map location.
                    if (m.type == "sendloc") sql_obj.set_map_loc(login_id, m.from, m.lat, m.lon);
                    // The chat is redrawn only when it is the open one-to-one chat with this
                    // sender and grid1 is shown. Otherwise the sender is added once per message,
                    // so duplicates count.
                    if (chat_way == "chat" && chat_id == m.from && grid1.Visibility == Visibility.Visible) redraw = true;
                    else unread.Add(m.from);
                }
                // talk_to runs once after all messages are stored, not once per message.
                if (redraw) talk_to(chat_id);
            }
            else if (type == "room")
            {
                foreach (http_lib.msg_data_chatroom m in solvirio_net.get_chatroom_fetch(room_svr, solvirio_net.ref_mid_fetch))
                {
                    // Own chat lines and photos were stored when they were sent.
                    if (m.from == login_id && (m.type == "chat" || m.type == "photo")) continue;
                    sql_obj.add_new_msg_group(login_id, m.room_id, m.room_id, m.from, m.text, m.json_msg, m.mid, m.type, m.ts);
                    // Same rule for rooms: the chat is redrawn only if this room is the open
                    // chatroom and grid1 is visible.
                    if (chat_way == "chatroom" && chat_id == m.room_id && grid1.Visibility == Visibility.Visible) redraw = true;
                    else unread.Add(m.room_id);
                }
                if (redraw) chatroom_to(room_svr, chat_id);
            }
            // Each unread entry adds one, e.g. two messages from A and one from B raise A's
            // counter by 2, B's by 1 and label22 by 3. init_counter_db runs first so a counter
            // exists to read.
            foreach (string id in unread)
            {
                sql_obj.init_counter_db(login_id, id);
                sql_obj.set_msg_counter(login_id, id, (Convert.ToInt32(sql_obj.get_msg_counter(login_id, id)) + 1).ToString());
                label22.Content = (Convert.ToInt32(label22.Content) + 1).ToString();
                label22.Visibility = image5.Visibility = Visibility.Visible;
            }
            // The HashSet refreshes each row once however many messages arrived. Contacts not in
            // table are skipped, and table maps an id to its index in tree_list.Items.
            foreach (string id in new HashSet<string>(unread))
            {
                // An open contact row is rebuilt with its unread badge; a closed one (9
                // children, as talk_to tells them) keeps its closed form.
                if (type == "room") set_zero_group(room_svr, id);
                else if (table.ContainsKey(id) && (tree_list.Items[table[id]] as Grid).Children.Count != 9) open_user_tree_list(id);
            }
        }
    }
}
