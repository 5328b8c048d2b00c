/// <summary>
/// MainWindow.xaml 的互動邏輯
/// </summary>
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using GMap.NET.WindowsPresentation;
using GMap.NET;
using System.Threading;
using System.Media;
using System.Windows.Interop;
using LIB_HTTP;
using SQL_LIB;
using System.Windows.Threading;
using Newtonsoft.Json;
namespace LandeVik
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Opens a group chat room in the main window and maintains the contact and room trees
        /// behind it. chatroom_to fetches the room's members from the server and lays them out two
        /// per row, online contacts first. It then subtracts the room's unread count from the badge
        /// and rebuilds the message history from the local database, one grid row per stored
        /// message with a layout chosen by message type. exit_group confirms leaving a room through
        /// a modal dialog. clean_tree_list rebuilds the contact tree, the table map from contact id
        /// to tree_list row, and the badge total; chatroom_to looks up contact rows through table,
        /// so it depends on that map being current.
        /// </summary>
        public void chatroom_to(string room_svr, string room_id)
        {
            grid1.IsEnabled = true;
            // chat_way and talk_page are set before the server call, so they keep these values
            // even when the call fails and the method returns early below.
            chat_way = "chatroom";
            talk_page = "message";
            BitmapImage b_chatroom_pic = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/g_photo_40X40.png"));
            this.image7.Source = b_chatroom_pic;
            image7.ToolTip = this.FindResource("main-groupchat") as string;
            // An empty room_type is the only failure signal checked here. The method then shows an
            // error and returns, leaving the controls changed above in their new state.
            http_lib.chatroom_who_data chatroom = solvirio_net.get_chatroom_who(room_svr, room_id);
            if (chatroom.room_type == "") { MessageBox.Show("sorry! Internet Error!"); return; }
            // chat_way was set to "chatroom" just above, so this branch runs on every call and the
            // image9 test does not change the outcome.
            if (chat_way == "chatroom" || this.image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/cont.png")
            {
                group_user.Visibility = System.Windows.Visibility.Visible;
                grid_group_tmp.Children.Clear();
                // The member grid is emptied of both children and row definitions, so members from
                // a previously opened room do not remain.
                if (grid_group_tmp.RowDefinitions.Count() > 0) grid_group_tmp.RowDefinitions.RemoveRange(0, grid_group_tmp.RowDefinitions.Count());
                int bc_group = 0;
                // The first 30-pixel row is created before the loop, and the loop adds each
                // further row only after a row is full.
                RowDefinition gridRow_group_tmp = new RowDefinition();
                gridRow_group_tmp.Height = new System.Windows.GridLength(30);
                grid_group_tmp.RowDefinitions.Add(gridRow_group_tmp);
                // user order 
                List<string> list_user_order = new List<string>();
                // Online contacts are inserted at the front and everyone else is appended, so
                // online members come first in reverse order of arrival. For example, a (online),
                // b (offline), c (online) gives [a], then [a, b], then [c, a, b]. Members missing
                // from table are treated as not online.
                foreach (string s in chatroom.room_user_id)
                {
                    bool isonline = false;
                    if (table.ContainsKey(s))
                    {
                        // check state
                        if (((((tree_list.Items[table[s]] as Grid).Children[0]) as Label).Foreground).ToString() == "#FF808080") isonline = false;
                        else isonline = true;
                        if (isonline) list_user_order.Insert(0, s);
                        else list_user_order.Add(s);
                    }
                    else
                    {
                        list_user_order.Add(s);
                    }
                }
                // This loop builds one cell per member other than the logged-in user, so bc_group
                // counts placed cells and not room members.
                foreach (string s in list_user_order)
                {
                    user_list user_grid_list = new user_list();
                    user_grid_list.list = new Label();
                    if (login_id != s)
                    {
                        string heart = "";
                        bool isonline = false;
                        if (table.ContainsKey(s))
                        {
                            heart = (((tree_list.Items[table[s]] as Grid).Children[2]) as Image).Source.ToString();
                            // check state
                            if (((((tree_list.Items[table[s]] as Grid).Children[0]) as Label).Foreground).ToString() == "#FF808080")
                            {
                                isonline = false;
                            }
                            else isonline = true;
                            heart = heart.Substring(heart.IndexOf("ficon_") + 6, 2);
                        }
                        else
                        {
                            // Members with no contact row fall back to code "00" and are shown as
                            // offline.
                            heart = "00";
                            isonline = false;
                        }
                        // bc_group sets the placement. The column is (bc_group + 1) % 2, so cells
                        // 1, 3, 5 go to column 0 and cells 2, 4, 6 go to column 1. A new row is
                        // added after each even count, which pairs cells 1 and 2 in row 0, cells 3
                        // and 4 in row 1, and so on.
                        bc_group++;
                        Rectangle Rectan_group = new Rectangle();
                        Rectan_group.Height = 28;
                        Rectan_group.Width = 225;
                        Rectan_group.Fill = (Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFEAE9E9");
                        Rectan_group.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        Rectan_group.Margin = new Thickness(3, 0, 0, 0);
                        Rectan_group.RadiusX = 2;
                        Rectan_group.RadiusY = 2;
                        // This is true when bc_group is even, which is the column-1 cell. That
                        // cell drops the 3-pixel left margin given to column-0 cells.
                        if ((bc_group + 1) % 2 == 1)
                        {
                            Rectan_group.Margin = new Thickness(0, 0, 0, 0);
                        }
                        Image gridImage_group_tmp = new Image();
                        BitmapImage bitmap_heart_pic_group = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/heart/ficon_" + heart + ".png")); ;
                        gridImage_group_tmp.Source = bitmap_heart_pic_group;
                        gridImage_group_tmp.Width = 24;
                        gridImage_group_tmp.Height = 24;
                        gridImage_group_tmp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        gridImage_group_tmp.Margin = new Thickness(10, 0, 0, 0);
                        // in active id
                        if (table.ContainsKey(s))
                        {
                            user_grid_list.ix = s;
                            // The suffix depends on the isonline flag computed above: main-online
                            // when it is true.
                            if (isonline)
                                user_grid_list.list.Content = ((tree_list.Items[table[s]] as Grid).Children[7] as Label).Content.ToString() + this.FindResource("main-online");
                            else
                                user_grid_list.list.Content = ((tree_list.Items[table[s]] as Grid).Children[7] as Label).Content.ToString() + this.FindResource("main-offline");
                            // The handler calls talk_to with the id captured in user_grid_list.ix,
                            // so each label opens a chat with its own member.
                            user_grid_list.list.MouseDoubleClick += (a, c) =>
                            {
                                talk_to(user_grid_list.ix);
                            };
                            // MouseEnter and MouseLeave set and clear the global cursor override,
                            // so the hand cursor shows only while the pointer is over a clickable
                            // name.
                            user_grid_list.list.MouseEnter += (a, c) =>
                            {
                                Mouse.OverrideCursor = Cursors.Hand;
                            };
                            user_grid_list.list.MouseLeave += (a, c) =>
                            {
                                Mouse.OverrideCursor = null;
                            };
                            user_grid_list.list.ToolTip = this.FindResource("main-chatwith") as string;
                        }
                        else
                        {
                            user_grid_list.ix = s;
                            // Names of members who are not contacts are shown as the raw id with
                            // the main-noinfo suffix, because no contact row exists to supply a
                            // display name.
                            user_grid_list.list.Content = s + this.FindResource("main-noinfo");
                            user_grid_list.list.MouseEnter += (a, c) =>
                            {
                                Mouse.OverrideCursor = Cursors.Hand;
                            };
                            user_grid_list.list.MouseLeave += (a, c) =>
                            {
                                Mouse.OverrideCursor = null;
                            };
                            // Members not in table respond to a single left click, which offers
                            // them as a contact.
                            user_grid_list.list.MouseLeftButtonUp += (a, c) =>
                            {
                                add_user_function(user_grid_list.ix);
                            };
                        }
                        user_grid_list.list.FontSize = 16;
                        user_grid_list.list.VerticalAlignment = VerticalAlignment.Top;
                        user_grid_list.list.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        user_grid_list.list.Margin = new Thickness(35, 0, 0, 0);
                        // Row and column are assigned before the next row definition is added, so
                        // Count - 1 still points to the row being filled.
                        Grid.SetRow(Rectan_group, grid_group_tmp.RowDefinitions.Count() - 1);
                        Grid.SetColumn(Rectan_group, (bc_group + 1) % 2);
                        Grid.SetRow(gridImage_group_tmp, grid_group_tmp.RowDefinitions.Count() - 1);
                        Grid.SetColumn(gridImage_group_tmp, (bc_group + 1) % 2);
                        Grid.SetRow(user_grid_list.list, grid_group_tmp.RowDefinitions.Count() - 1);
                        Grid.SetColumn(user_grid_list.list, (bc_group + 1) % 2);
                        // After an even count both columns of the current row are filled, so a
                        // fresh row is opened for the next cell.
                        if (bc_group % 2 == 0)
                        {
                            RowDefinition gridRow_group_tmp_2 = new RowDefinition();
                            gridRow_group_tmp_2.Height = new System.Windows.GridLength(30);
                            grid_group_tmp.RowDefinitions.Add(gridRow_group_tmp_2);
                        }
                        grid_group_tmp.Children.Add(Rectan_group);
                        grid_group_tmp.Children.Add(gridImage_group_tmp);
                        grid_group_tmp.Children.Add(user_grid_list.list);
                    }
                }
                // The rebuilt grid replaces the panel content, and the controls hidden below make
                // room for the member panel.
                group_user.Content = grid_group_tmp;
                ss.Visibility = System.Windows.Visibility.Hidden;
                image2.Visibility = System.Windows.Visibility.Hidden;
                image11.Visibility = System.Windows.Visibility.Hidden;
                label23.Visibility = System.Windows.Visibility.Hidden;
                label16.Visibility = System.Windows.Visibility.Hidden;
                label17.Visibility = System.Windows.Visibility.Hidden;
                ib2.Visibility = System.Windows.Visibility.Hidden;
                separator5.Visibility = System.Windows.Visibility.Hidden;
                rectangle6.Visibility = System.Windows.Visibility.Hidden;
            }

            // The room's unread count from the local database is subtracted from the badge total
            // in label22. For example, a badge of "7" and a room count of "3" leave "4", which
            // stays visible; a result of "0" hides both the badge label and its image.
            String msg_counter = sql_obj.get_msg_counter(login_id, room_id);
            Int32 tree_counter = Convert.ToInt32(label22.Content);
            tree_counter = tree_counter - Convert.ToInt32(msg_counter);
            label22.Content = tree_counter.ToString();
            if (label22.Content.ToString() == "0")
            {
                label22.Visibility = System.Windows.Visibility.Hidden;
                image5.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                label22.Visibility = System.Windows.Visibility.Visible;
                image5.Visibility = System.Windows.Visibility.Visible;
            }
            // The stored counter is reset after its old value has been subtracted. set_zero_group
            // runs only when there was something to clear, which avoids a call for rooms that were
            // already read.
            sql_obj.set_msg_counter(login_id, room_id, "0");
            if (Convert.ToInt32(msg_counter) != 0)
                set_zero_group(room_svr, room_id);

            tabControl2.Visibility = System.Windows.Visibility.Hidden;
            grid1.Visibility = System.Windows.Visibility.Visible;

            // The message grid is cleared before the history is rebuilt, because every stored
            // message is added again below.
            this.grid_tmp.Children.Clear();
            if (grid_tmp.RowDefinitions.Count() > 0) grid_tmp.RowDefinitions.RemoveRange(0, grid_tmp.RowDefinitions.Count());
            chat_id = room_id;
            chat_server = room_svr;
            label15.Content = chatroom.room_name;
            List<SQL_LIB.sql_class.sqlite_data> list_data_chatroom = new List<SQL_LIB.sql_class.sqlite_data>();


            // Each stored message gets its own auto-height row. Column 0 holds the sender name,
            // column 1 the content and column 2 the time.
            list_data_chatroom = sql_obj.get_data_sqlite_group(login_id, chat_id);
            foreach (var i in list_data_chatroom)
            {
                RowDefinition gridRow_group_tmp = new RowDefinition();
                gridRow_group_tmp.Height = GridLength.Auto;
                grid_tmp.RowDefinitions.Add(gridRow_group_tmp);
                // ts is read as Unix seconds from the epoch and converted to local time.
                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
                dtDateTime = dtDateTime.AddSeconds(double.Parse(i.ts));
                dtDateTime = dtDateTime.ToLocalTime();
                string time_counter = string.Format("{0:00}", dtDateTime.Hour) + " : " + string.Format("{0:00}", dtDateTime.Minute);
                // The hour stays in 24-hour form and only the prefix changes. A 14:05 message
                // shows the main-pm prefix followed by "14 : 05", and hours 0 to 11 get main-am.
                if (Convert.ToInt16(dtDateTime.Hour) > 11)
                {
                    time_counter = (this.FindResource("main-pm") as string) + time_counter;
                }
                else
                {
                    time_counter = (this.FindResource("main-am") as string) + time_counter;
                }
                Label msg_time_group_tmp = new Label();
                msg_time_group_tmp.Content = time_counter;
                BrushConverter bc_group_tmp_time = new BrushConverter();
                msg_time_group_tmp.Foreground = (Brush)bc_group_tmp_time.ConvertFrom("#FFA0A0A0");
                Label msg_id_group_tmp = new Label();
                msg_id_group_tmp.Content = i.id;
                msg_id_group_tmp.FontSize = 14;
                String d;
                // The sender name is shortened to five characters plus "..." when too long.
                // Contact names and raw ids are shortened above 9 characters and the user's own
                // nickname above 8; for example, the 10-character id "abcdefghij" becomes
                // "abcde...".
                if (table.ContainsKey(i.id))
                {
                    String tmp = ((tree_list.Items[table[i.id]] as Grid).Children[7] as Label).Content.ToString();
                    if (tmp.Length > 9) d = tmp.Substring(0, 5) + "...";
                    else d = tmp;
                }
                else
                {

                    if (i.id == login_id)
                    {
                        if (id_info["nickname"].Length > 8) d = id_info["nickname"].Substring(0, 5) + "...";
                        else d = id_info["nickname"];
                    }
                    else
                    {
                        if (i.id.Length > 9) d = i.id.Substring(0, 5) + "...";
                        else d = i.id;
                    }

                }
                msg_id_group_tmp.Content = d;
                // Own messages and other members' messages use different name colours so the two
                // can be told apart.
                if (i.id == login_id) msg_id_group_tmp.Foreground = (Brush)bc_group_tmp_time.ConvertFrom("#FF959595");
                else msg_id_group_tmp.Foreground = (Brush)bc_group_tmp_time.ConvertFrom("#FF73B7FD");
                // Membership and rename events hide the name and time labels and draw a filled
                // rectangle spanning all three columns as a banner behind the event text added
                // below.
                if (i.type == "join" || i.type == "quit" || i.type == "changeroomname")
                {
                    msg_id_group_tmp.Visibility = Visibility.Hidden;
                    msg_time_group_tmp.Visibility = Visibility.Hidden;

                    Rectangle gridimage_bg_group_tmp = new Rectangle();
                    gridimage_bg_group_tmp.Height = 20;
                    gridimage_bg_group_tmp.Width = 457;
                    gridimage_bg_group_tmp.Fill = (Brush)bc_group_tmp_time.ConvertFrom("#FF73B7FD");
                    gridimage_bg_group_tmp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    gridimage_bg_group_tmp.Stroke = (Brush)bc_group_tmp_time.ConvertFrom("#FF000000");
                    Grid.SetRow(gridimage_bg_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(gridimage_bg_group_tmp, 0);
                    Grid.SetColumnSpan(gridimage_bg_group_tmp, 3);
                    grid_tmp.Children.Add(gridimage_bg_group_tmp);

                }
                // Only the types tested in this chain get content; any other type still gets its
                // row and the name and time labels at the end of the loop.
                if (i.type == "chat")
                {
                    Paragraph p_group_tmp = new Paragraph();
                    // ParseChat turns the message text into the Paragraph shown in a borderless
                    // read-only RichTextBox.
                    p_group_tmp = ParseChat(i.message);
                    RichTextBox rc2_group_tmp = new RichTextBox();
                    rc2_group_tmp.Document.Blocks.Clear();
                    rc2_group_tmp.Document.Blocks.Add(p_group_tmp);
                    rc2_group_tmp.BorderThickness = new Thickness(0, 0, 0, 0);
                    rc2_group_tmp.IsReadOnly = true;
                    rc2_group_tmp.VerticalAlignment = VerticalAlignment.Top;
                    rc2_group_tmp.Margin = new Thickness(0, 5, 0, 0);
                    Grid.SetRow(rc2_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    // Both branches use column 1, so own and other messages sit in the same
                    // column.
                    if (i.id == login_id)
                        Grid.SetColumn(rc2_group_tmp, 1);
                    else Grid.SetColumn(rc2_group_tmp, 1);
                    grid_tmp.Children.Add(rc2_group_tmp);
                }
                else if (i.type == "join")
                {
                    Label join_group_tmp = new Label();
                    join_group_tmp.Content = "     " + i.id + this.FindResource("main-joingroup");

                    Grid.SetRow(join_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(join_group_tmp, 1);
                    grid_tmp.Children.Add(join_group_tmp);
                }
                else if (i.type == "changeroomname")
                {
                    Label join_group_tmp = new Label();
                    join_group_tmp.Content = "     " + i.id + this.FindResource("main-groupnameto") + "\"" + i.message + "\"";

                    Grid.SetRow(join_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(join_group_tmp, 1);
                    grid_tmp.Children.Add(join_group_tmp);
                }
                else if (i.type == "findloc")
                {
                    RichTextBox rc2_group_tmp = new RichTextBox();
                    rc2_group_tmp.Document.Blocks.Clear();
                    // A findloc entry shows the request text built from resources and the room
                    // name now in label15, not the stored message.
                    rc2_group_tmp.Document.Blocks.Add(ParseChat(this.FindResource("main-to") as string + label15.Content + this.FindResource("main-askloc-group")));
                    rc2_group_tmp.BorderThickness = new Thickness(0, 0, 0, 0);
                    rc2_group_tmp.IsReadOnly = true;
                    rc2_group_tmp.VerticalAlignment = VerticalAlignment.Top;
                    rc2_group_tmp.Margin = new Thickness(0, 5, 0, 0);
                    Grid.SetRow(rc2_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(rc2_group_tmp, 1);
                    grid_tmp.Children.Add(rc2_group_tmp);
                }
                else if (i.type == "quit")
                {
                    Label quit_group_tmp = new Label();
                    quit_group_tmp.Content = "     " + i.id + this.FindResource("main-quitgroup");

                    Grid.SetRow(quit_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(quit_group_tmp, 1);
                    grid_tmp.Children.Add(quit_group_tmp);
                }
                else if (i.type == "sendloc")
                {
                    Image img2_group_tmp = new Image();
                    BitmapImage bitmap2_group_tmp = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/chat_location.png"));
                    img2_group_tmp.Source = bitmap2_group_tmp;
                    img2_group_tmp.Width = 32;
                    img2_group_tmp.Height = 33;
                    // The location JSON holds a "msg" value whose text is parsed again as an
                    // object to read "lat" and "lon". The strings are captured by the click
                    // handler, so clicking the pin opens chat_map at that point.
                    JObject json_obj = JObject.Parse(i.json_msg);
                    JToken msg_token;
                    json_obj.TryGetValue("msg", out msg_token);
                    JObject msg_obj = JObject.Parse(msg_token.ToString());
                    JToken coord_token;
                    msg_obj.TryGetValue("lat", out coord_token);
                    String lat = coord_token.ToString();
                    msg_obj.TryGetValue("lon", out coord_token);
                    String lon = coord_token.ToString();
                    img2_group_tmp.MouseLeftButtonUp += (b, c) =>
                    {
                        chat_map("sendloc", lat, lon, "0");
                    };
                    img2_group_tmp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    Grid grid_item_group_tmp = new Grid();
                    grid_item_group_tmp.Children.Add(img2_group_tmp);
                    grid_item_group_tmp.Margin = new Thickness(0, 0, 0, 0);

                    Label ck_loc_group_tmp = new Label();
                    ck_loc_group_tmp.Margin = new Thickness(32, 8, 0, 0);
                    ck_loc_group_tmp.FontWeight = FontWeights.ExtraBold;
                    ck_loc_group_tmp.FontSize = 14;
                    ck_loc_group_tmp.Foreground = (Brush)bc_group_tmp_time.ConvertFrom("#FF2D5D70");
                    ck_loc_group_tmp.Content = this.FindResource("main-shareloc") as string;
                    grid_item_group_tmp.Children.Add(ck_loc_group_tmp);
                    Grid.SetRow(grid_item_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(grid_item_group_tmp, 1);
                    grid_tmp.Children.Add(grid_item_group_tmp);
                }
                else if (i.type == "photo")
                {
                    // Older rows carry the base64 image in message with an empty json_msg. Newer
                    // rows nest it under msg.photo, which is read by parsing the inner object
                    // again.
                    string photo_group_tmp = "";
                    if (i.json_msg == "")
                    {
                        photo_group_tmp = i.message;
                    }
                    else
                    {
                        JObject oj = JObject.Parse(i.json_msg);
                        JToken yj;
                        oj.TryGetValue("msg", out yj);
                        oj = JObject.Parse(yj.ToString());
                        oj.TryGetValue("photo", out yj);
                        photo_group_tmp = yj.ToString();
                    }

                    Image v_group_tmp = new Image();
                    System.Drawing.Bitmap bitmap_group_tmp = solvirio_net.BitmapFromBase64(photo_group_tmp);
                    // GetHbitmap creates a GDI bitmap that WPF copies into a BitmapSource. The
                    // handle is then freed with DeleteObject and the System.Drawing bitmap
                    // disposed, so neither stays alive once the copy exists.
                    IntPtr bitmapHandle = bitmap_group_tmp.GetHbitmap();
                    BitmapSource pic_group_tmp = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bitmapHandle, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bitmap_group_tmp.Width, bitmap_group_tmp.Height));
                    DeleteObject(bitmapHandle);
                    bitmap_group_tmp.Dispose();
                    // Images wider than 300 are scaled down with their aspect ratio kept. For
                    // example, 600 by 400 becomes 300 by 200. Narrower images keep their own size.
                    if (pic_group_tmp.Width > 300)
                    {
                        v_group_tmp.Width = 300;
                        v_group_tmp.Height = (int)(300 / pic_group_tmp.Width * pic_group_tmp.Height);
                    }
                    else
                    {
                        v_group_tmp.Width = pic_group_tmp.Width;
                        v_group_tmp.Height = pic_group_tmp.Height;
                    }

                    v_group_tmp.Margin = new Thickness(0, 0, 0, 0);
                    v_group_tmp.Source = pic_group_tmp;
                    v_group_tmp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    Border pic_border_group_tmp = new Border();
                    pic_border_group_tmp.BorderThickness = new Thickness(2, 2, 2, 2);
                    pic_border_group_tmp.BorderBrush = System.Windows.Media.Brushes.Black;
                    pic_border_group_tmp.Margin = new Thickness(0, 2, 0, 2);
                    pic_border_group_tmp.Child = v_group_tmp;
                    pic_border_group_tmp.VerticalAlignment = VerticalAlignment.Top;
                    pic_border_group_tmp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    Grid.SetRow(pic_border_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(pic_border_group_tmp, 1);
                    grid_tmp.Children.Add(pic_border_group_tmp);
                }
                {
                    Grid.SetRow(msg_id_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(msg_id_group_tmp, 0);
                    Grid.SetRow(msg_time_group_tmp, grid_tmp.RowDefinitions.Count() - 1);
                    Grid.SetColumn(msg_time_group_tmp, 2);
                }
                grid_tmp.Children.Add(msg_id_group_tmp);
                grid_tmp.Children.Add(msg_time_group_tmp);
            }
            // When the chat tab is not yet selected, it is selected and the whole method runs
            // again with the stored room. On that second pass the tab is already selected, so it
            // goes no deeper.
            if (!tabItem7.IsSelected)
            {
                tabItem7.IsSelected = true;
                chatroom_to(chat_server, chat_id);
            }
            // The image9 source decides the layout. With cont.png the history area is shortened to
            // leave space for the member panel; otherwise it takes the taller size.
            if (this.image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/cont.png")
            {
                tabControl3.Height = 222;
                tabControl3.Margin = new Thickness(0, 138, 0, 0);
                r1.Height = 225;
                SCV.Height = 185;
            }
            else
            {
                tabControl3.Height = 323;
                tabControl3.Margin = new Thickness(0, 37, 0, 0);
                r1.Height = 326;
                SCV.Height = 286;
            }
            richTextBox2.Height = 95;
            richTextBox2.Margin = new Thickness(0, 191, 0, 0);
            // The controls hidden here and those shown below switch the input area to its
            // group-chat set.
            image18.Visibility = System.Windows.Visibility.Hidden;
            image19.Visibility = System.Windows.Visibility.Hidden;
            image20.Visibility = System.Windows.Visibility.Hidden;
            textBox7.Visibility = System.Windows.Visibility.Hidden;
            rectangle10.Visibility = System.Windows.Visibility.Hidden;
            image21.Visibility = System.Windows.Visibility.Hidden;
            image16.Visibility = System.Windows.Visibility.Visible;
            image15.Visibility = System.Windows.Visibility.Visible;
            image14.Visibility = System.Windows.Visibility.Visible;
            image13.Visibility = System.Windows.Visibility.Visible;
            rectangle9.Visibility = System.Windows.Visibility.Visible;
            // The grid is attached to the scroll viewer and scrolled to the end so the newest
            // message is in view.
            SCV.Content = grid_tmp;
            SCV.ScrollToEnd();
        }

        public void exit_group(string room_svr, string room_id)
        {
            // The room is stored in fields before the modal dialog opens. ShowDialog blocks until
            // the dialog closes, and exit_group_check then decides whether exit_group_tree_list
            // runs.
            exit_group_id = room_id;
            exit_group_svr = room_svr;
            exitgroup exit_dialog = new exitgroup() { Title = this.FindResource("main-groupexit") as string };
            exit_dialog.ShowDialog();
            if (exit_group_check) exit_group_tree_list(room_svr, room_id);
            // The flag is reset after every call, so a later call without confirmation does not
            // leave a room.
            exit_group_check = false;
        }

        /// <summary>
        /// Rebuilds the group tree from the server's room list, in that order, and adds the
        /// rooms' unread counters to the badge that clean_tree_list filled.
        /// </summary>
        public void clean_tree_group()
        {
            // group_list and group_table are cleared together so the room map never points at rows
            // from an earlier build.
            group_list.Items.Clear();
            group_table.Clear();
            // The badge value is read and added to, not replaced, so it includes the contact total
            // set by clean_tree_list.
            int all_msg = Convert.ToInt32(label22.Content);
            foreach (http_lib.list_room room in solvirio_net.get_list_chatroom())
            {
                add_group_tree_list(room.room_svr, room.room_id);
                // A room's counter is added only when add_group_tree_list put the room into
                // group_table.
                if (group_table.ContainsKey(room.room_id)) all_msg += Convert.ToInt32(sql_obj.get_msg_counter(login_id, room.room_id));
            }
            label22.Content = all_msg.ToString();
            // The chained assignment gives the badge label and its image the same visibility,
            // hidden only when the total is zero.
            label22.Visibility = image5.Visibility = all_msg == 0 ? Visibility.Hidden : Visibility.Visible;
        }

        public void clean_tree_list()
        {
            // Every contact structure is emptied before rebuilding, so entries for removed
            // contacts do not remain.
            tree_list.Items.Clear();
            table.Clear();
            user_pic.Clear();
            user_heart_inf.Clear();
            table_pic.Clear();
            Dictionary<string, string> block_check_Data = new Dictionary<string, string>();
            // Blocked ids go into a dictionary so each active contact can be checked for a block
            // with one key lookup.
            foreach (var blocked_id in solvirio_net.get_list_contact().block_user)
            {
                block_check_Data.Add(blocked_id.ToString(), "ban");
            }
            List<string> active_user = new List<string>();
            foreach (var active_id in solvirio_net.get_list_contact().active_user)
            {
                active_user.Add(active_id.ToString());
                // A counter record is initialised in the local database for each active contact
                // before the unread totals are read below.
                sql_obj.init_counter_db(login_id, active_id.ToString());
            }
            for (int i = 0; i < active_user.Count; i++)
            {
                // Each row is added in a Background-priority callback while PushFrame runs a
                // nested message loop until that callback clears Continue. Rendering and input can
                // run between rows, and the outer loop still waits for each row before moving on,
                // so the captured i still holds the current index when the callback reads it.
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new SendOrPostCallback(delegate(object f)
                    {
                        (f as DispatcherFrame).Continue = false;
                        // Every contact gets its row; a blocked one is then rebuilt in closed form
                        // at the same index, so tree_list indices line up with active_user.
                        add_user_tree_list(active_user[i]);
                        if (block_check_Data.ContainsKey(active_user[i])) close_user_tree_list(active_user[i]);
                    }), frame);
                Dispatcher.PushFrame(frame);
            }
            // table is cleared again and rebuilt from the finished rows, so its indices match
            // tree_list as it is now.
            table.Clear();
            try
            {
                // table maps the text of child 6, the hidden id label of every contact row
                // (add_user_tree_list, open_/close_user_tree_list, set_zero), to the tree_list
                // index. A duplicate key or a non-Label child throws, and the empty catch keeps
                // whatever was added before the failure.
                for (int i = 0; i < tree_list.Items.Count; i++)
                {
                    table.Add((((tree_list.Items[i] as Grid).Children[6]) as Label).Content.ToString(), i);
                }
            }
            catch
            {
            }
            try
            {
                // The badge total is summed over every contact in table and replaces the label
                // value; clean_tree_group adds the room counts afterwards.
                tree_list.IsExpanded = true;
                Dictionary<string, int>.Enumerator hash1Enum = table.GetEnumerator();
                int all_msg = 0;
                while (hash1Enum.MoveNext()) all_msg += Convert.ToInt32(sql_obj.get_msg_counter(login_id, hash1Enum.Current.Key));
                label22.Content = all_msg.ToString();
                if (label22.Content.ToString() == "0")
                {
                    label22.Visibility = System.Windows.Visibility.Hidden;
                    image5.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    label22.Visibility = System.Windows.Visibility.Visible;
                    image5.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch
            {
            }
            try
            {
                // Map setup is the last step and is wrapped separately, so a failure there shows a
                // message without undoing the rebuilt contact tree.
                init_map();
            }
            catch
            {
                MessageBox.Show("failing for initing map!");
            }
        }
    }
}
