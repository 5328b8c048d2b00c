/*
 * Event handlers for the main window's chat panel: they switch the panel between the guide buttons
 * (image13 to image16) and the text-input row (image18 to image21), expand or collapse the profile
 * header, send chat messages and geomessages, and open menus. Whether image13 is visible is the
 * shared mode flag, and image2's visibility marks an open header. The send handler reads that flag
 * to choose between a plain chat message and a located geomessage. chat_way, chat_id and
 * chat_server pick the server call (solvirio_net) and the local store (sql_obj) for one-to-one
 * chat or a chatroom. Layout is set by fixed heights and margins that the handlers keep in step:
 * r1 is tabControl3's height plus 3, and SCV is that height minus 37.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Threading;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;


namespace LandeVik
{
    public partial class MainWindow : Window
    {
        //對話點帳目結果
        private void tabItem8_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each brush runs from its first color at the bottom (0.5, 1) to its second at the top
            // (0.5, 0). image13_MouseLeftButtonDown and image16_MouseLeftButtonUp build the same
            // pair, p3 for s1 and p for s2.
            Color br = (Color)ColorConverter.ConvertFromString("#FF9CE2F3");
            Color bg = (Color)ColorConverter.ConvertFromString("#FF2BCEF7");
            LinearGradientBrush p = new LinearGradientBrush(bg, br, new Point(0.5, 1), new Point(0.5, 0));

            Color br3 = (Color)ColorConverter.ConvertFromString("#FFB9BCBD");
            Color bg3 = (Color)ColorConverter.ConvertFromString("#FF747676");
            LinearGradientBrush p3 = new LinearGradientBrush(bg3, br3, new Point(0.5, 1), new Point(0.5, 0));


            s1.Background = p3;
            s2.Background = p;
            talk_page = "";
            image8.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/chat_g.png"));
            //記錄文字輸入引導鈕關閉
            if (image13.Visibility == Visibility.Visible)
            {
                // The switch to the input row happens only while the guide row still shows. Once
                // image13 is hidden, gaining focus changes only the brushes and icon above.
                richTextBox2.Visibility = Visibility.Hidden;
                rectangle10.Visibility = Visibility.Visible;
                image18.Visibility = Visibility.Visible;
                image19.Visibility = Visibility.Visible;
                image20.Visibility = Visibility.Visible;
                image21.Visibility = Visibility.Visible;
                // image2 showing means the profile header is open, so the tab starts below it at
                // 138. Both layouts end at the same place: 138 + 285 = 423 and 37 + 386 = 423.
                if (image2.IsVisible)
                {
                    image16.Visibility = Visibility.Hidden;
                    image15.Visibility = Visibility.Hidden;
                    image14.Visibility = Visibility.Hidden;
                    image13.Visibility = Visibility.Hidden;
                    rectangle9.Visibility = Visibility.Hidden;
                    // The input box sits 254 down with a height of 30, under the message list, in
                    // both layouts.
                    richTextBox2.Margin = new Thickness(0, 254, 0, 0);
                    richTextBox2.Height = 30;
                    textBox7.Visibility = Visibility.Visible;
                    tabItem8.IsSelected = true;
                    tabControl3.Height = 285;
                    tabControl3.Margin = new Thickness(0, 138, 0, 0);
                    r1.Height = 288;
                    SCV.Height = 248;
                }
                else
                {
                    image16.Visibility = Visibility.Hidden;
                    image15.Visibility = Visibility.Hidden;
                    image14.Visibility = Visibility.Hidden;
                    image13.Visibility = Visibility.Hidden;
                    rectangle9.Visibility = Visibility.Hidden;
                    richTextBox2.Margin = new Thickness(0, 254, 0, 0);
                    richTextBox2.Height = 30;
                    textBox7.Visibility = Visibility.Visible;
                    tabItem8.IsSelected = true;
                    tabControl3.Height = 386;
                    tabControl3.Margin = new Thickness(0, 37, 0, 0);
                    r1.Height = 389;
                    SCV.Height = 349;
                }
                // richTextBox2 was hidden at the start of this switch and is shown only after the
                // layout is rearranged.
                richTextBox2.Visibility = Visibility.Visible;
            }
        }

        //設定/聊天室上下展開按鈕
        private void image9_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //self profile關閉時
            if (image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/cont.png" && image13.Visibility == Visibility.Visible)
            {
                // The header state is read from image9's current icon URI: cont.png means expanded
                // (this click collapses it) and add.png means collapsed. Together with image13
                // this gives four cases. Each case swaps the icon, so the next click takes the
                // opposite case.
                label16.Visibility = Visibility.Hidden;
                label17.Visibility = Visibility.Hidden;
                label23.Visibility = Visibility.Hidden;
                image2.Visibility = Visibility.Hidden;
                image11.Visibility = Visibility.Hidden;
                separator5.Visibility = Visibility.Hidden;
                rectangle6.Visibility = Visibility.Hidden;
                rectangle5.Height = 37;
                image9.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/add.png"));
                tabControl3.Margin = new Thickness(0, 37, 0, 0);
                // With the guide row showing, the collapsed tab ends at 37 + 323 = 360, the same
                // bottom as the expanded layout below (138 + 222).
                tabControl3.Height = 323;
                SCV.Height = 286;
                r1.Height = 326;
            }
            else if (image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/cont.png" && image13.Visibility == Visibility.Hidden)
            {
                label16.Visibility = Visibility.Hidden;
                label17.Visibility = Visibility.Hidden;
                label23.Visibility = Visibility.Hidden;
                image2.Visibility = Visibility.Hidden;
                image11.Visibility = Visibility.Hidden;
                separator5.Visibility = Visibility.Hidden;
                rectangle6.Visibility = Visibility.Hidden;
                rectangle5.Height = 37;
                image9.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/add.png"));
                tabControl3.Margin = new Thickness(0, 37, 0, 0);
                // With image13 hidden, the tab reaches 423 (37 + 386), 63 lower than when image13
                // shows. SCV is the tab height minus 37, as in the other layouts.
                tabControl3.Height = 386;
                r1.Height = 389;
                SCV.Height = 349;
            }
            //self profile開啟時
            else if (image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/add.png" && image13.Visibility == Visibility.Hidden)
            {
                // Expanding with the guide row hidden gives 138 + 285 = 423, the same bottom as
                // the collapsed 37 + 386.
                label16.Visibility = Visibility.Visible;
                label17.Visibility = Visibility.Visible;
                label23.Visibility = Visibility.Visible;
                image2.Visibility = Visibility.Visible;
                image11.Visibility = Visibility.Visible;
                separator5.Visibility = Visibility.Visible;
                rectangle6.Visibility = Visibility.Visible;
                rectangle5.Height = 140;
                image9.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/cont.png"));
                tabControl3.Margin = new Thickness(0, 138, 0, 0);
                tabControl3.Height = 285;
                r1.Height = 288;
                SCV.Height = 248;
            }
            else if (image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/add.png" && image13.Visibility == Visibility.Visible)
            {
                label16.Visibility = Visibility.Visible;
                label17.Visibility = Visibility.Visible;
                label23.Visibility = Visibility.Visible;
                image2.Visibility = Visibility.Visible;
                image11.Visibility = Visibility.Visible;
                separator5.Visibility = Visibility.Visible;
                rectangle6.Visibility = Visibility.Visible;
                rectangle5.Height = 140;
                image9.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/cont.png"));
                tabControl3.Margin = new Thickness(0, 138, 0, 0);
                // 222 is 285 minus 63, which leaves room for the guide row. SCV and r1 keep their
                // offsets of -37 and +3.
                tabControl3.Height = 222;
                SCV.Height = 185;
                r1.Height = 225;
            }
            //聊天室開啟時,正常語者模式打開
            if (chat_way == "chatroom") //群聊則不開啟個人self profile
            {
                // This check runs after whichever toggle branch ran, so its visibility settings
                // win. In a chatroom the profile parts stay hidden even when expanding, and
                // group_user is shown instead. The heights set by the branch stay as they are.
                ss.Visibility = Visibility.Hidden;
                image2.Visibility = Visibility.Hidden;
                image11.Visibility = Visibility.Hidden;
                label23.Visibility = Visibility.Hidden;
                label16.Visibility = Visibility.Hidden;
                label17.Visibility = Visibility.Hidden;
                ib2.Visibility = Visibility.Hidden;
                separator5.Visibility = Visibility.Hidden;
                rectangle6.Visibility = Visibility.Hidden;
                group_user.Visibility = Visibility.Visible;
            }
            if (chat_way == "chat")//一般對話不開啟群聊狀態按鈕
            {
                // For one-to-one chat the profile parts and ib2 are made visible and rectangle5 is
                // set to 140 after both the expand and the collapse branches. tabControl3, SCV and
                // r1 keep the values the branch gave. For any other chat_way value, the branch's
                // settings stand.
                ss.Visibility = Visibility.Visible;
                image2.Visibility = Visibility.Visible;
                image11.Visibility = Visibility.Visible;
                label23.Visibility = Visibility.Visible;
                label16.Visibility = Visibility.Visible;
                label17.Visibility = Visibility.Visible;
                ib2.Visibility = Visibility.Visible;
                separator5.Visibility = Visibility.Visible;
                rectangle6.Visibility = Visibility.Visible;
                rectangle5.Height = 140;
                group_user.Visibility = Visibility.Hidden;
            }

        }

        //自我資料編輯鈕
        private void image10_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swaps grid1 out for tabControl2 in the same place. Nothing here switches them back.
            grid1.Visibility = Visibility.Hidden;
            tabControl2.Visibility = Visibility.Visible;
        }

        //對話送出點帳
        private void image12_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The pressed icon is shown, then the UI thread is held for 200 ms so it stays on
            // screen.
            image12.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/OK_click.png"));
            image12.Refresh();
            Thread.Sleep(200);
            // The thread only passes its work back through Dispatcher.Invoke, so reading
            // richTextBox2, building controls and the network calls all run on the UI thread. The
            // thread's role is to let that work start after this handler has restored the button
            // icon and returned.
            Thread t1 = new Thread((ThreadStart)delegate
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // The time is read once, so the shown time uses the moment the work starts.
                    DateTime dt = DateTime.Now;
                    // SelectAll makes Selection.Text hold the whole input, and both branches below
                    // test that text. image13 picks the branch: shown means plain chat, hidden
                    // means geomessage.
                    richTextBox2.SelectAll(); //讓找目前文字內容過程順暢
                    string tm = "";
                    if (richTextBox2.Selection.Text.ToString() != "" && image13.IsVisible)
                    {
                        tm = richTextBox2.Selection.Text.ToString();
                        string tm2 = "";
                        // Each paragraph becomes one line, joined with "\n"; a block that is no
                        // paragraph (a pasted list or table) gives its plain text.
                        foreach (Block yy in richTextBox2.Document.Blocks.ToList())
                        {
                            tm2 = tm2 + (yy is Paragraph yp ? deParseChat(yp) : new TextRange(yy.ContentStart, yy.ContentEnd).Text) + "\n"; //為區分一般string和回車鍵,enter要轉成\n存檔
                        }
                        // Drops the trailing "\n" added after the last block. "hi" and "there"
                        // become "hi\nthere\n", then "hi\nthere". A non-empty selection means at
                        // least one block, so the length is at least 1.
                        tm2 = tm2.Substring(0, tm2.Length - 1);
                        // Hours stay in 24-hour form with zero padding. 9:05 gives "09 : 05" with
                        // the am prefix. 14:30 gives "14 : 30" with the pm prefix, because any
                        // hour from 12 to 23 counts as pm.
                        string time_now = string.Format("{0:00}", dt.Hour) + " : " + string.Format("{0:00}", dt.Minute);
                        if (Convert.ToInt16(dt.Hour) > 11)
                        {
                            time_now = this.FindResource("main-pm") as string + time_now;
                        }
                        else
                        {
                            time_now = this.FindResource("main-am") as string + time_now;
                        }
                        //顯示對話
                        RowDefinition dr2 = new RowDefinition();
                        // Each message gets its own Auto-height row. The name, text and time
                        // controls all go into the newest row, index Count - 1, in columns 0, 1
                        // and 2.
                        dr2.Height = GridLength.Auto;
                        grid_tmp.RowDefinitions.Add(dr2);
                        Label msg_t = new Label();
                        msg_t.Content = time_now;
                        BrushConverter bc4 = new BrushConverter();
                        msg_t.Foreground = (Brush)bc4.ConvertFrom("#FFA0A0A0");

                        Label label1 = new Label();
                        label1.FontSize = 14;
                        string tm3 = "";
                        // A nickname longer than 8 characters is cut to 5 plus "...". "abcdefghij"
                        // (10) shows as "abcde...", and an 8-character name is shown whole.
                        if (id_info["nickname"].Length > 8) tm3 = id_info["nickname"].Substring(0, 5) + "..."; else tm3 = id_info["nickname"];
                        label1.Content = tm3;
                        //對話文字textbox
                        label1.Foreground = (Brush)bc4.ConvertFrom("#FF959595");
                        // The bubble is read-only and built by ParseChat from the same "\n"-joined
                        // string tm2 that is sent and stored.
                        RichTextBox rb1 = new RichTextBox();
                        rb1.Document.Blocks.Clear();
                        rb1.Document.Blocks.Add(ParseChat(tm2));
                        rb1.BorderThickness = new Thickness(0, 0, 0, 0);
                        rb1.IsReadOnly = true;
                        rb1.VerticalAlignment = VerticalAlignment.Top;
                        rb1.Margin = new Thickness(0, 5, 0, 0);
                        Grid.SetRow(label1, grid_tmp.RowDefinitions.Count() - 1);
                        Grid.SetColumn(label1, 0);
                        Grid.SetRow(rb1, grid_tmp.RowDefinitions.Count() - 1);
                        Grid.SetColumn(rb1, 1);
                        Grid.SetRow(msg_t, grid_tmp.RowDefinitions.Count() - 1);
                        Grid.SetColumn(msg_t, 2);
                        grid_tmp.Children.Add(label1);
                        grid_tmp.Children.Add(rb1);
                        grid_tmp.Children.Add(msg_t);
                        // The message is shown and the input cleared before the server replies. If
                        // the reply is empty, the window closes anyway.
                        tmp_chat_string = "";
                        richTextBox2.Document.Blocks.Clear();
                        // SCV.Content is set to grid_tmp again each time, and ScrollToEnd brings
                        // the new row into view.
                        SCV.Content = grid_tmp;
                        SCV.ScrollToEnd();
                        //傳送文字出去
                        string value = "";
                        // The server's reply is kept in value and stored with the message. If
                        // chat_way is neither "chat" nor "chatroom", value stays "" and the
                        // kick-out path below runs.
                        if (chat_way == "chat") value = solvirio_net.msg_send(chat_id, tm2);
                        else if (chat_way == "chatroom") value = solvirio_net.get_chatroom_speak(chat_server, chat_id, tm2);
                        if (value == "") { MessageBox.Show(this.FindResource("main-kickout") as string); this.Close(); }
                        // Only a non-empty reply is saved. The group variant passes chat_id twice,
                        // once as the group and once as the talk.
                        if (chat_way == "chat" && value != "") sql_obj.add_new_msg(login_id, chat_id, login_id, tm2, "", "", "chat", value); //加入此使用者目前這個talk的最新訊息
                        if (chat_way == "chatroom" && value != "") sql_obj.add_new_msg_group(login_id, chat_id, chat_id, login_id, tm2, "", "", "chat", value); //加入此使用者目前這個group的最新訊息                           
                    }
                    //勾選geomessage產出geomessage
                    if (richTextBox2.Selection.Text.ToString() != "" && !image13.IsVisible)
                    {
                        // Geomessage branch: the text is joined the same way, then tied to the map
                        // centre of MainMap2 with a radius and a time span.
                        string tm2 = "";
                        foreach (Block yy in richTextBox2.Document.Blocks.ToList())
                        {
                            tm2 = tm2 + (yy is Paragraph yp ? deParseChat(yp) : new TextRange(yy.ContentStart, yy.ContentEnd).Text) + "\n";
                        }
                        tm2 = tm2.Substring(0, tm2.Length - 1);
                        int range;
                        // The radius comes from image20's current icon: map_b.png gives 1500,
                        // map_m.png gives 1000, and any other icon gives 500.
                        if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
                        {
                            range = 1500;
                        }
                        else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
                        {
                            range = 1000;
                        }
                        else
                        {
                            range = 500;
                        }
                        // Only the start time is checked; an empty string means no time span has
                        // been set, and the end value is passed as it is.
                        string time_s = geomsg_time_start;
                        string time_e = geomsg_time_end;
                        if (geomsg_time_start != "")
                        {
                            string value = "";
                            // The else belongs to the inner "if (debug)". In debug mode the reply
                            // is also shown in a box.
                            if (chat_way != "chatroom") if (debug) MessageBox.Show(value = solvirio_net.msg_send_loc(chat_id, tm2, MainMap2.Position.Lat, MainMap2.Position.Lng, range, time_s, time_e)); else value = solvirio_net.msg_send_loc(chat_id, tm2, MainMap2.Position.Lat, MainMap2.Position.Lng, range, time_s, time_e);
                            // Chatroom geomessages go to each member of the room other than
                            // login_id, as looked up on chat_server.
                            if (chat_way == "chatroom")
                            {
                                LIB_HTTP.http_lib.chatroom_who_data room = new LIB_HTTP.http_lib.chatroom_who_data();
                                // The lookup result replaces the empty instance created on the
                                // line before.
                                room = solvirio_net.get_chatroom_who(chat_server, chat_id);
                                // An empty room_type marks a failed lookup. The method returns
                                // without sending, and the typed text stays in the box.
                                if (room.room_type == "")
                                {
                                    MessageBox.Show("sorry! Internet Error!");
                                    return;
                                }
                                string members = "";
                                // Builds a colon-separated list of the room members other than
                                // login_id. For members A, B and login_id this gives "A:B:", and
                                // TrimEnd trims it to "A:B". With no other member it stays "".
                                foreach (string member in room.room_user_id)
                                {
                                    if (member != login_id) members = members + member + ":";
                                }
                                string member_ids = members.TrimEnd(':');
                                // Same call pattern as the single-chat send: in debug mode the
                                // reply is also shown in a box.
                                if (debug) MessageBox.Show(value = solvirio_net.msg_send_loc_group(chat_id, member_ids, tm2, MainMap2.Position.Lat, MainMap2.Position.Lng, range, time_s, time_e)); else value = solvirio_net.msg_send_loc_group(chat_id, member_ids, tm2, MainMap2.Position.Lat, MainMap2.Position.Lng, range, time_s, time_e);
                            }
                            // An empty reply closes the window and returns, so the reset below is
                            // skipped.
                            if (value == "") { MessageBox.Show(this.FindResource("main-kickout") as string); this.Close(); return; }
                            // The input is cleared only once the message is sent; without a time
                            // span, or when the room lookup fails, the typed text stays.
                            tmp_chat_string = "";
                            richTextBox2.Document.Blocks.Clear();
                            MessageBox.Show(this.FindResource("main-geomessageok") as string);
                            // Clearing the start time means the next geomessage needs a new time
                            // span. set_geomsg, pop and textBlock1 are reset along with it.
                            geomsg_time_start = "";
                            geomsg_time_end = "";
                            set_geomsg = false;
                            pop.Visibility = Visibility.Hidden;
                            textBlock1.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // Without a start time only a prompt is shown, and the typed text
                            // stays in the box.
                            MessageBox.Show(this.FindResource("main-psettime") as string);
                        }
                    }
                }));
            });
            // This runs before the thread starts: the released icon is restored and the UI is held
            // for 300 ms. The pressed icon shows for 200 ms and the released one for 300 ms before
            // the send work begins.
            image12.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/OK.png"));
            image12.Refresh();
            Thread.Sleep(300);
            // A background thread does not keep the process alive once the window closes.
            t1.IsBackground = true;
            t1.Start();
        }

        //語音讀取引導鈕關閉
        private void image13_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selects the chat tab first, then does the same swap from the guide row to the input
            // row as tabItem8_GotFocus.
            tabItem8.IsSelected = true;
            Color br = (Color)ColorConverter.ConvertFromString("#FF9CE2F3");
            Color bg = (Color)ColorConverter.ConvertFromString("#FF2BCEF7");
            LinearGradientBrush p = new LinearGradientBrush(bg, br, new Point(0.5, 1), new Point(0.5, 0));

            Color br3 = (Color)ColorConverter.ConvertFromString("#FFB9BCBD");
            Color bg3 = (Color)ColorConverter.ConvertFromString("#FF747676");
            LinearGradientBrush p3 = new LinearGradientBrush(bg3, br3, new Point(0.5, 1), new Point(0.5, 0));


            s1.Background = p3;
            s2.Background = p;
            image8.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/chat_g.png"));
            talk_page = "";
            image8.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/chat_g.png"));
            //記錄文字輸入引導鈕關閉
            if (image13.Visibility == Visibility.Visible)
            {
                // Same layout pair as in tabItem8_GotFocus: tab at 138 with height 285 under an
                // open header, or at 37 with height 386 otherwise.
                richTextBox2.Visibility = Visibility.Hidden;
                rectangle10.Visibility = Visibility.Visible;
                image18.Visibility = Visibility.Visible;
                image19.Visibility = Visibility.Visible;
                image20.Visibility = Visibility.Visible;
                image21.Visibility = Visibility.Visible;
                if (image2.IsVisible)
                {
                    image16.Visibility = Visibility.Hidden;
                    image15.Visibility = Visibility.Hidden;
                    image14.Visibility = Visibility.Hidden;
                    image13.Visibility = Visibility.Hidden;
                    rectangle9.Visibility = Visibility.Hidden;
                    richTextBox2.Margin = new Thickness(0, 254, 0, 0);
                    richTextBox2.Height = 30;
                    textBox7.Visibility = Visibility.Visible;
                    tabItem8.IsSelected = true;
                    tabControl3.Height = 285;
                    tabControl3.Margin = new Thickness(0, 138, 0, 0);
                    r1.Height = 288;
                    SCV.Height = 248;
                }
                else
                {
                    image16.Visibility = Visibility.Hidden;
                    image15.Visibility = Visibility.Hidden;
                    image14.Visibility = Visibility.Hidden;
                    image13.Visibility = Visibility.Hidden;
                    rectangle9.Visibility = Visibility.Hidden;
                    richTextBox2.Margin = new Thickness(0, 254, 0, 0);
                    richTextBox2.Height = 30;
                    textBox7.Visibility = Visibility.Visible;
                    tabItem8.IsSelected = true;
                    tabControl3.Height = 386;
                    tabControl3.Margin = new Thickness(0, 37, 0, 0);
                    r1.Height = 389;
                    SCV.Height = 349;
                }
                richTextBox2.Visibility = Visibility.Visible;
            }
        }

        //送出鈕放開
        private void image12_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        //文字表情按鈕
        private void image14_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the pressed look is set here; the release handler restores the icon and does
            // the work.
            image14.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_1_click.png"));
        }

        /// <summary>
        /// Releasing restores the icon and opens the emotion picker window.
        /// </summary>
        private void image14_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            image14.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_1.png"));
            // The picker is placed relative to the main window, 150 below its top and 400 right of
            // its left edge. Show returns at once, so the picker does not block the chat.
            emotion_1 a = new emotion_1();
            a.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            a.Top = this.Top + 150;
            a.Left = this.Left + 400;
            a.Show();
        }

        //其他功能按鈕按下時
        private void image15_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The pressed icon is shown while a menu with three actions is built and opened.
            image15.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_2_click.png"));
            //推出功能餐單
            ContextMenu contextmenu1 = new ContextMenu();
            //要求地點
            MenuItem menuitem1 = new MenuItem();
            menuitem1.Header = this.FindResource("main-askloc") as string;
            // Each item's Click handler ignores its arguments and calls a method of this window:
            // request_loc, drop_save or send_pic.
            menuitem1.Click += (a, b) => { request_loc(); };
            //清除聊天資料
            MenuItem menuitem2 = new MenuItem();
            menuitem2.Header = this.FindResource("main-dropchat") as string;
            menuitem2.Click += (a, b) => { drop_save(); };
            //送出圖片
            MenuItem menuitem3 = new MenuItem();
            menuitem3.Header = this.FindResource("main-sendpic") as string;
            menuitem3.Click += (a, b) => { send_pic(); };
            //加入選單中
            contextmenu1.Items.Add(menuitem1);
            contextmenu1.Items.Add(menuitem2);
            contextmenu1.Items.Add(menuitem3);
            contextmenu1.IsOpen = true;
            // The menu is already open; after 100 ms the normal icon returns while the menu stays
            // up.
            Thread.Sleep(100);
            image15.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_2.png"));
        }

        //清除聊天記錄
        public void drop_save()
        {
            // Clears the local history of the current conversation, then reloads it so the emptied
            // view shows. For any other chat_way value, nothing happens.
            if (chat_way == "chat")
            {
                sql_obj.drop_table(login_id, chat_id);
                talk_to(chat_id);
                MessageBox.Show(this.FindResource("main-dropat") as string + chat_id + this.FindResource("main-dropok"));
            }
            else if (chat_way == "chatroom")
            {
                // For a chatroom the group table is dropped and reloaded through chatroom_to with
                // chat_server. The confirmation names the room by label15's text instead of
                // chat_id.
                sql_obj.drop_table_group(login_id, chat_id);
                chatroom_to(chat_server, chat_id);
                MessageBox.Show(this.FindResource("main-dropat") as string + label15.Content + this.FindResource("main-dropokg"));
            }
        }

        /// <summary>
        /// Left empty; image15's icon is restored inside the MouseLeftButtonDown handler.
        /// </summary>
        private void image15_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        //記錄文字記錄按鈕
        private void image16_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the pressed icon; the release handler does the layout switch.
            image16.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_3_1_click.png"));
        }

        /// <summary>
        /// Unlike tabItem8_GotFocus and image13_MouseLeftButtonDown, this switch to the input row
        /// does not check image13 first, so it always runs.
        /// </summary>
        private void image16_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //各種控制項開啟與關閉
            Color br = (Color)ColorConverter.ConvertFromString("#FF9CE2F3");
            Color bg = (Color)ColorConverter.ConvertFromString("#FF2BCEF7");
            LinearGradientBrush p = new LinearGradientBrush(bg, br, new Point(0.5, 1), new Point(0.5, 0));

            Color br3 = (Color)ColorConverter.ConvertFromString("#FFB9BCBD");
            Color bg3 = (Color)ColorConverter.ConvertFromString("#FF747676");
            LinearGradientBrush p3 = new LinearGradientBrush(bg3, br3, new Point(0.5, 1), new Point(0.5, 0));


            s1.Background = p3;
            s2.Background = p;
            image16.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_3_1.png"));
            //記錄文字輸入引導鈕關閉
            richTextBox2.Visibility = Visibility.Hidden;
            // rectangle10 and image18 to image21 form the input-mode toolbar that replaces the
            // guide row.
            rectangle10.Visibility = Visibility.Visible;
            image18.Visibility = Visibility.Visible;
            image19.Visibility = Visibility.Visible;
            image20.Visibility = Visibility.Visible;
            image21.Visibility = Visibility.Visible;
            if (image2.IsVisible)
            {
                image16.Visibility = Visibility.Hidden;
                image15.Visibility = Visibility.Hidden;
                image14.Visibility = Visibility.Hidden;
                image13.Visibility = Visibility.Hidden;
                rectangle9.Visibility = Visibility.Hidden;
                // Only this entry point also resets rectangle5 to its expanded height of 140 when
                // the header is open.
                rectangle5.Height = 140;
                richTextBox2.Margin = new Thickness(0, 254, 0, 0);
                richTextBox2.Height = 30;
                textBox7.Visibility = Visibility.Visible;
                tabItem8.IsSelected = true;
                tabControl3.Height = 285;
                tabControl3.Margin = new Thickness(0, 138, 0, 0);
                r1.Height = 288;
                SCV.Height = 248;
            }
            else
            {
                image16.Visibility = Visibility.Hidden;
                image15.Visibility = Visibility.Hidden;
                image14.Visibility = Visibility.Hidden;
                image13.Visibility = Visibility.Hidden;
                rectangle9.Visibility = Visibility.Hidden;
                richTextBox2.Margin = new Thickness(0, 254, 0, 0);
                richTextBox2.Height = 30;
                textBox7.Visibility = Visibility.Visible;
                tabItem8.IsSelected = true;
                tabControl3.Height = 386;
                tabControl3.Margin = new Thickness(0, 37, 0, 0);
                r1.Height = 389;
                SCV.Height = 349;
            }
            richTextBox2.Visibility = Visibility.Visible;
        }



        //各類label被按下時
        private void Label_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        //對話與通訊錄兩間做顏色控制
        private void tabItem1_GotFocus_1(object sender, RoutedEventArgs e)
        {
            // The two tab labels swap shades: focusing tabItem1 gives L1 #FFB5B5B5 and L2
            // #FFDCDDDD.
            BrushConverter bc = new BrushConverter();
            L2.Background = (Brush)bc.ConvertFrom("#FFDCDDDD");
            L1.Background = (Brush)bc.ConvertFrom("#FFB5B5B5");
        }
        private void tabItem3_GotFocus_1(object sender, RoutedEventArgs e)
        {
            // Focusing tabItem3 reverses the shades set by tabItem1_GotFocus_1.
            BrushConverter bc = new BrushConverter();
            L1.Background = (Brush)bc.ConvertFrom("#FFDCDDDD");
            L2.Background = (Brush)bc.ConvertFrom("#FFB5B5B5");
        }
    }
}
