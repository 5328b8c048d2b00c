/*
 * Rebuilds one contact's row in the contact list and opens the chat pane for a contact. set_zero
 * replaces the row at the index stored in table with a new Grid whose children sit in a fixed
 * order: nickname, status message, status icon, photo border, hidden logout and login timestamps,
 * hidden id, hidden nickname, and, for blocked contacts, a ninth marker image. talk_to depends on
 * that order: it reads children by position and checks the child count to fill the chat header and
 * to enable or disable input. It also lowers the global unread counter, resets the contact's
 * counter in the database, and calls set_zero before loading the stored messages into three-column
 * rows of grid_tmp.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LandeVik {
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {

        /// <summary>
        /// Does nothing when the id has no entry in table. It removes the row and inserts the new
        /// one at the same index, so the indexes stored in table for other contacts stay valid.
        /// </summary>
        public void set_zero(string id) {
            if (!table.ContainsKey(id)) return;
            tree_list.Items.RemoveAt(table[id]);
            System.Windows.Controls.Grid newgrid = new System.Windows.Controls.Grid();
            newgrid.Width = 340;
            newgrid.Height = 45;
            newgrid.Margin = new System.Windows.Thickness(0, 3, 0, 3);
            newgrid.AllowDrop = true;
            // Each row is a drag source on left click and a drop target, so rebuilt rows keep the
            // same drag and drop behaviour as the rest of the list.
            newgrid.MouseLeftButtonDown += DragImage;
            newgrid.Drop += user_row_Drop;

            // color block id
            System.Collections.Generic.Dictionary<string, string> dict
                = new System.Collections.Generic.Dictionary<string, string>();
            // Each block_user entry is added as a key, so the entries must be distinct, because
            // Dictionary.Add throws on a repeated key.
            foreach (Newtonsoft.Json.Linq.JToken sz in solvirio_net.get_list_contact().block_user) {
                dict.Add(sz.ToString(), "ban");
            }
            bool id_is_block = false;
            // id_is_block decides both which menu item the row gets and whether the ninth marker
            // child is added at the end.
            if (System.Linq.Enumerable.Contains(dict.Keys, id)) id_is_block = true;

            // context menu
            System.Windows.Controls.ContextMenu cutm = new System.Windows.Controls.ContextMenu();
            newgrid.ContextMenu = cutm;
            // Blocked rows get the item that calls open_user_function and other rows get the item
            // that calls close_user_function, so a row offers only one of the two.
            if (id_is_block) {
                System.Windows.Controls.MenuItem b_open_user = new System.Windows.Controls.MenuItem();
                b_open_user.Header = FindResource("main-openuser") as string;
                cutm.Items.Add(b_open_user);
                // The handler captures id, so each row's menu acts on its own contact even after
                // the row is rebuilt.
                b_open_user.Click += delegate(Object sender1, RoutedEventArgs e1) {
                    open_user_function(id);
                };
            } else {
                System.Windows.Controls.MenuItem b_close_user = new System.Windows.Controls.MenuItem();
                b_close_user.Header = FindResource("main-closeuser") as string;
                cutm.Items.Add(b_close_user);
                b_close_user.Click += delegate(Object sender1, RoutedEventArgs e1) {
                    close_user_function(id);
                };
            }
            // del operation
            System.Windows.Controls.MenuItem m_del_user = new System.Windows.Controls.MenuItem();
            m_del_user.Header = FindResource("main-deluser") as string;
            cutm.Items.Add(m_del_user);
            m_del_user.Click += delegate(Object sender1, RoutedEventArgs e1) {
                del_user_function(id);
            };
            // offline or online
            LIB_HTTP.http_lib.user_status us = solvirio_net.get_status(id);
            bool online_status;
            // The contact counts as online only when login_ts is strictly greater than logout_ts;
            // with login 1700 and logout 1600 it is online, and equal values count as offline.
            // Non-numeric timestamps make Convert.ToInt32 throw here, because this method has no
            // try block.
            if (System.Convert.ToInt32(us.login_ts) > System.Convert.ToInt32(us.logout_ts)) {
                online_status = true;
            } else {
                online_status = false;
            }

            // nickname label
            System.Windows.Controls.Label nickname = new System.Windows.Controls.Label();
            // Shown as nickname followed by the id in parentheses, for example "nick (42)".
            // talk_to copies this text from Children[0] into its header.
            nickname.Content = us.nickname + " (" + id + ")";
            nickname.FontSize = 14;
            // Offline contacts get a gray nickname, and the status message, status icon and photo
            // are grayed the same way below.
            if (!online_status) nickname.Foreground = System.Windows.Media.Brushes.Gray;
            nickname.FontWeight =  System.Windows.FontWeights.Bold;
            nickname.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            // This assignment replaces the 30-pixel margin set just above, so the nickname starts
            // 75 pixels from the left, past the photo and the status icon.
            nickname.Margin = new System.Windows.Thickness(75, 0, 0, 0);
            newgrid.Children.Add(nickname);

            // status_msg
            System.Windows.Controls.Label sm = new System.Windows.Controls.Label();
            sm.Content = us.status_msg;
            if (!online_status) sm.Foreground = System.Windows.Media.Brushes.Gray;
            sm.FontSize = 12;
            sm.FontWeight = System.Windows.FontWeights.Bold;
            sm.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // The top margin of 15 places the status message under the nickname in the same
            // 45-pixel row.
            sm.Margin = new System.Windows.Thickness(75, 15, 0, 0);
            newgrid.Children.Add(sm);
            
            // status
            System.Windows.Controls.Image emoji = new System.Windows.Controls.Image();
            // The status is padded to two characters because the icon files are named ficon_ plus
            // two characters, and talk_to later reads exactly two characters after "ficon_" from
            // this image's URI. For example, status 7 becomes "07" and 12 stays "12".
            String us_status = us.status.ToString();
            if (us_status.Length < 2) {
                us_status = "0" + us_status;
            }
            // A negative status such as -1 is already two characters long, so it is not padded; it
            // parses below zero and falls back to "00".
            if (System.Convert.ToInt32(us_status) < 0) {
                us_status = "00";
            }
            String emoji_uri = "";
            // Online contacts use the heart folder and offline contacts use gray_heart. The file
            // name part is the same in both, which is what lets talk_to swap the folder.
            if (online_status) emoji_uri = "pack://application:,,,/LandeVik;component/heart/ficon_" + us_status + ".png"; 
            else emoji_uri = "pack://application:,,,/LandeVik;component/gray_heart/ficon_" + us_status + ".png";
            System.Windows.Media.Imaging.BitmapImage emoji_bi = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(emoji_uri));
            emoji.Source = emoji_bi;
            emoji.Width = 24;
            emoji.Height = 24;
            emoji.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            emoji.Margin = new System.Windows.Thickness(55, 0, 0, 0);
            newgrid.Children.Add(emoji);

            // picture
            String us_photo = solvirio_net.get_status_picture(id);
            if (us_photo != "") {
                System.Windows.Controls.Image photo = new System.Windows.Controls.Image();
                System.Drawing.Bitmap bitma;
                // Offline contacts get the grayed decoding of the same Base64 picture.
                if (online_status) bitma = solvirio_net.BitmapFromBase64(us_photo);
                else bitma = solvirio_net.gray_BitmapFromBase64(us_photo);
                // GetHbitmap creates a GDI handle. It is released with DeleteObject only after the
                // BitmapSource has been created from it, and then the Bitmap itself is disposed.
                IntPtr hbitma = bitma.GetHbitmap();
                System.Windows.Media.Imaging.BitmapSource bms
                    = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hbitma, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bitma.Width, bitma.Height));
                DeleteObject(hbitma);
                bitma.Dispose();
                photo.Width = 40;
                photo.Height = 40;
                photo.Source = bms;
                photo.ToolTip = id;
                // The bordered photo becomes Children[3] in both branches, so the hidden labels
                // that follow always sit at indexes 4 to 7.
                System.Windows.Controls.Border bitma_border = new System.Windows.Controls.Border();
                bitma_border.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                bitma_border.BorderBrush = System.Windows.Media.Brushes.Black;
                bitma_border.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                bitma_border.Child = photo;
                // The decoded photo is centered vertically, while the default image in the other
                // branch is aligned to the top.
                bitma_border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                bitma_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                newgrid.Children.Add(bitma_border);
            } else {
                System.Windows.Controls.Image photo = new System.Windows.Controls.Image();
                String photo_path = "";
                if (online_status) photo_path = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png";
                else photo_path = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72_black.png";
                System.Windows.Media.Imaging.BitmapImage photo_bi = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(photo_path));
                photo.Source = photo_bi;
                photo.Width = 40;
                photo.Height = 40;
                photo.ToolTip = id;
                System.Windows.Controls.Border bitma_border = new System.Windows.Controls.Border();
                bitma_border.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                bitma_border.BorderBrush = System.Windows.Media.Brushes.Black;
                bitma_border.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                bitma_border.Child = photo;
                bitma_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                bitma_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                newgrid.Children.Add(bitma_border);
            }

            // These four hidden labels carry data for talk_to, which reads them by index: 4 is
            // logout_ts, 5 is login_ts, 6 is the id and 7 is the plain nickname. Adding or
            // reordering children above them would shift these indexes.
            System.Windows.Controls.Label logout_ts = new System.Windows.Controls.Label();
            logout_ts.Content = us.logout_ts;
            logout_ts.Visibility = System.Windows.Visibility.Hidden;
            newgrid.Children.Add(logout_ts);

            System.Windows.Controls.Label login_ts = new System.Windows.Controls.Label();
            login_ts.Content = us.login_ts;
            login_ts.Visibility = System.Windows.Visibility.Hidden;
            newgrid.Children.Add(login_ts);

            System.Windows.Controls.Label tip_id = new System.Windows.Controls.Label();
            tip_id.Content = id;
            tip_id.Visibility = System.Windows.Visibility.Hidden;
            newgrid.Children.Add(tip_id);

            System.Windows.Controls.Label tip_nickname = new System.Windows.Controls.Label();
            tip_nickname.Content = us.nickname;
            tip_nickname.Visibility = System.Windows.Visibility.Hidden;
            newgrid.Children.Add(tip_nickname);

            // color block id
            if (id_is_block) {
                // The marker exists only for blocked ids and is the ninth child. talk_to treats a
                // child count of 9 as blocked and disables the input grid.
                System.Windows.Controls.Image closeimage = new System.Windows.Controls.Image();
                System.Windows.Media.Imaging.BitmapImage closebitmapImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/closeicon.png"));
                closeimage.Source = closebitmapImage;
                closeimage.Width = 24;
                closeimage.Height = 24;
                closeimage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                // The left margin of 36 and top margin of 23 place the 24-pixel marker over the
                // lower part of the photo.
                closeimage.Margin = new System.Windows.Thickness(36, 23, 0, 0);
                newgrid.Children.Add(closeimage);
            }
            // The row goes back to the index it was removed from, so table[id] still points to
            // this contact.
            tree_list.Items.Insert(table[id], newgrid);
        }

        /// <summary>
        /// Expects contact_id to have entries in both table and table_pic, because both are read by
        /// indexer and a missing key throws. The method resets the unread count, redraws the
        /// contact row, rebuilds the message history, and then lays out the header from the row's
        /// children.
        /// </summary>
        private void talk_to(string contact_id) {         // Click contact id to fast talk.
            // A row with 9 children carries the block marker added by set_zero, so the chat input
            // grid is disabled for blocked contacts.
            if ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children.Count == 9) grid1.IsEnabled = false;
            else grid1.IsEnabled = true;
            chat_way = "chat";
            talk_page = "message";
            System.Windows.Media.Imaging.BitmapImage bi
                = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri("pack://application:,,,/LandeVik;component/Images/u_photo_40X40.png"));
            image7.Source = bi;
            image7.ToolTip = FindResource("main-chatway") as string;

            // Get the contact's unread message counter from the database.
            string ct = sql_obj.get_msg_counter(login_id, contact_id);
            // Update top of bulk message counter.
            int leftmesg = System.Convert.ToInt32(label22.Content);
            // For example, a total of "5" and a contact count of "2" leave "3" shown. When the
            // result is "0", the counter label and its icon are hidden.
            leftmesg = leftmesg - System.Convert.ToInt32(ct);
            label22.Content = leftmesg.ToString();
            if (label22.Content.ToString() == "0") {
                label22.Visibility = System.Windows.Visibility.Hidden;
                image5.Visibility = System.Windows.Visibility.Hidden;
            } else {
                label22.Visibility = System.Windows.Visibility.Visible;
                image5.Visibility = System.Windows.Visibility.Visible;
            }
            // Set the contact's counter to zero in database.
            sql_obj.set_msg_counter(login_id, contact_id, "0");
            if (System.Convert.ToInt32(ct) != 0) set_zero(contact_id);

            tabItem7.IsSelected = true;
            // message: date, id, nickname, type, message
            // type-list: chat, sendloc, findloc...
            System.Collections.Generic.List<SQL_LIB.sql_class.sqlite_data> data
                    = new System.Collections.Generic.List<SQL_LIB.sql_class.sqlite_data>();
            // chat_id is set before loading because the findloc text and the later call to talk_to
            // both read it.
            chat_id = contact_id;
            data = sql_obj.get_data_sqlite(login_id, chat_id);
            // Old children and row definitions are removed first so each call rebuilds the history
            // from scratch. Without this, rows from the previous contact would remain.
            grid_tmp.Children.Clear();
            if (System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) > 0) grid_tmp.RowDefinitions.RemoveRange(0, System.Linq.Enumerable.Count(grid_tmp.RowDefinitions));
            foreach (SQL_LIB.sql_class.sqlite_data i in data) {
                // Each message gets one auto-height row. Every widget for it is placed in the last
                // row, Count minus 1, so rows and widgets stay paired in message order.
                System.Windows.Controls.RowDefinition rd = new System.Windows.Controls.RowDefinition();
                rd.Height = System.Windows.GridLength.Auto;
                grid_tmp.RowDefinitions.Add(rd);

                // get time
                DateTime msg_date = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(double.Parse(i.ts));
                msg_date = msg_date.ToLocalTime();
                // The hour stays in 24-hour form, with only an am or pm prefix added. For example,
                // 14:05 becomes the pm text followed by "14 : 05", and 09:30 gets the am prefix.
                string hz = string.Format("{0:00}", msg_date.Hour) + " : " + string.Format("{0:00}", msg_date.Minute);
                if (System.Convert.ToInt16(msg_date.Hour) > 11) {
                    hz = FindResource("main-pm") as string + hz;
                } else {
                    hz = FindResource("main-am") as string + hz;
                }

                System.Windows.Controls.Label time_lbl = new System.Windows.Controls.Label();
                time_lbl.Content = hz;
                System.Windows.Media.BrushConverter cc = new System.Windows.Media.BrushConverter();
                time_lbl.Foreground = (System.Windows.Media.Brush)cc.ConvertFrom("#FFA0A0A0");

                System.Windows.Controls.Label nickname = new System.Windows.Controls.Label();
                nickname.FontSize = 14;
                string name = "";
                if (table.ContainsKey(i.id)) {
                    // A known contact's name is taken from Children[7], the hidden nickname label.
                    // Names longer than 9 characters are cut to their first 5 plus "...", so a
                    // 10-character name shows 8 characters and a 9-character name shows whole.
                    string aa = ((tree_list.Items[table[i.id]] as System.Windows.Controls.Grid).Children[7] as System.Windows.Controls.Label).Content.ToString();
                    if (aa.Length > 9) name = aa.Substring(0, 5) + "...";
                    else name = aa;
                } else if (i.id == login_id) {
                    // The user's own nickname is cut when it exceeds 8 characters, one less than
                    // the limit for contacts, so an 9-character own nickname is shortened while a
                    // 9-character contact name is not.
                    if (id_info["nickname"].Length > 8) name = id_info["nickname"].Substring(0,5) + "...";
                    else name = id_info["nickname"];
                } else {
                    // Senders that are neither contacts nor the logged-in user are shown by their
                    // id, shortened by the same rule of more than 9 characters becoming 5 plus
                    // "...".
                    if (i.id.Length > 9) name = i.id.Substring(0,5) + "...";
                    else name = i.id;
                }
                nickname.Content = name;
                // The user's own messages get a gray name and everyone else's get a blue name.
                if (i.id == login_id) nickname.Foreground = (System.Windows.Media.Brush)cc.ConvertFrom("#FF959595");
                else nickname.Foreground = (System.Windows.Media.Brush)cc.ConvertFrom("#FF73B7FD");

                // The chat and sendloc cases share one if/else chain and findloc and photo share a
                // second one. Any other type gets only the nickname and time in its row.
                if (i.type == "chat") {
                    System.Windows.Documents.Paragraph p = new System.Windows.Documents.Paragraph();
                    // Parse this string into chat group.
                    p = ParseChat(i.message);
                    System.Windows.Controls.RichTextBox chateach = new System.Windows.Controls.RichTextBox();
                    chateach.Document.Blocks.Clear();
                    chateach.Document.Blocks.Add(p);
                    chateach.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                    chateach.IsReadOnly = true;
                    chateach.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    chateach.Margin = new System.Windows.Thickness(0, 5, 0, 0);
                    System.Windows.Controls.Grid.SetRow(chateach, System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) - 1);
                    System.Windows.Controls.Grid.SetColumn(chateach, 1);
                    grid_tmp.Children.Add(chateach);

                } else if (i.type == "sendloc") {
                    System.Windows.Controls.Image locicon = new System.Windows.Controls.Image();
                    System.Windows.Media.Imaging.BitmapImage msgbi
                        = new System.Windows.Media.Imaging.BitmapImage(
                            new System.Uri("pack://application:,,,/LandeVik;component/Images/chat_location.png"));
                    locicon.Source = msgbi;
                    locicon.Width = 32;
                    locicon.Height = 33;
                    // Parse the latitude and longitude into dictionary.
                    string jsonmsg = i.json_msg;

                    // json_msg holds a "msg" value that is itself a JSON string and is parsed a
                    // second time for "lat" and "lon". If any of these keys is missing,
                    // TryGetValue leaves token null and the next ToString throws.
                    Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(jsonmsg);
                    Newtonsoft.Json.Linq.JToken token;
                    jo.TryGetValue("msg", out token);
                    Newtonsoft.Json.Linq.JObject jo2 = Newtonsoft.Json.Linq.JObject.Parse(token.ToString());
                    jo2.TryGetValue("lat", out token);
                    string lat = token.ToString();
                    jo2.TryGetValue("lon", out token);
                    string lon = token.ToString();
                    // lat and lon are per-message locals captured by the handler, so clicking an
                    // icon opens the map at that message's own coordinates.
                    locicon.MouseLeftButtonUp += delegate (object sender0, MouseButtonEventArgs e0) {
                        chat_map("sendloc", lat, lon, "0");
                    };
                    locicon.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    System.Windows.Controls.Grid locgrid = new System.Windows.Controls.Grid();
                    locgrid.Children.Add(locicon);

                    locgrid.Margin = new System.Windows.Thickness(0, 0, 0, 0);

                    System.Windows.Controls.Label lblloc = new System.Windows.Controls.Label();
                    // The label's 32-pixel left margin matches the icon's width, so the text
                    // starts just right of the icon inside locgrid.
                    lblloc.Margin = new System.Windows.Thickness(32, 8, 0, 0);
                    lblloc.FontWeight = System.Windows.FontWeights.ExtraBold;
                    lblloc.FontSize = 14;
                    lblloc.Foreground = (System.Windows.Media.Brush)cc.ConvertFrom("#FF2D5D70");
                    lblloc.Content = FindResource("main-shareloc") as string;
                    locgrid.Children.Add(lblloc);

                    System.Windows.Controls.Grid.SetRow(locgrid, System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) - 1);
                    System.Windows.Controls.Grid.SetColumn(locgrid, 1);
                    grid_tmp.Children.Add(locgrid);
                }

                if (i.type == "findloc") {
                    System.Windows.Controls.RichTextBox chateach = new System.Windows.Controls.RichTextBox();
                    chateach.Document.Blocks.Clear();
                    // The text is built from the resource strings around chat_id, the contact
                    // being viewed, and not from the message id.
                    chateach.Document.Blocks.Add(ParseChat(FindResource("main-to") as string + chat_id + FindResource("main-askloc-chat")));
                    chateach.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                    chateach.IsReadOnly = true;
                    chateach.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    chateach.Margin = new System.Windows.Thickness(0, 5, 0, 0);
                    System.Windows.Controls.Grid.SetRow(chateach, System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) - 1);
                    System.Windows.Controls.Grid.SetColumn(chateach, 1);
                    grid_tmp.Children.Add(chateach);

                } else if (i.type == "photo") {
                    string data2 = "";
                    // When json_msg is empty, message itself holds the Base64 picture. Otherwise
                    // the picture sits under "photo" inside the nested "msg" JSON, parsed the same
                    // way as locations.
                    if (i.json_msg == "") {
                        data2 = i.message;
                    } else {
                        Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(i.json_msg);
                        Newtonsoft.Json.Linq.JToken token;
                        jo.TryGetValue("msg", out token);
                        Newtonsoft.Json.Linq.JObject jo2 = Newtonsoft.Json.Linq.JObject.Parse(token.ToString());
                        jo2.TryGetValue("photo", out token);
                        data2 = token.ToString();
                    }
                    System.Windows.Controls.Image imagesource = new System.Windows.Controls.Image();
                    System.Drawing.Bitmap photo_bitmap = solvirio_net.BitmapFromBase64(data2);
                    // The GDI handle is released only after the BitmapSource has been created, and
                    // then the Bitmap is disposed, in the same order as the contact photos.
                    IntPtr photo_hbitmap = photo_bitmap.GetHbitmap();
                    System.Windows.Media.Imaging.BitmapSource photo_src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(photo_hbitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(photo_bitmap.Width, photo_bitmap.Height));
                    DeleteObject(photo_hbitmap);
                    photo_bitmap.Dispose();
                    // Pictures wider than 300 are scaled to that width with their aspect ratio
                    // kept. For example, 600 by 400 becomes 300 wide and 300/600*400 = 200 high;
                    // narrower pictures keep their own size.
                    if (photo_src.Width > 300) {
                        imagesource.Width = 300;
                        imagesource.Height = (int) (300 / photo_src.Width * photo_src.Height);
                    } else {
                        imagesource.Width = photo_src.Width;
                        imagesource.Height = photo_src.Height;
                    }
                    imagesource.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                    imagesource.Source = photo_src;
                    imagesource.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    System.Windows.Controls.Border photo_border = new System.Windows.Controls.Border();
                    photo_border.BorderThickness = new System.Windows.Thickness(2, 2, 2, 2);
                    photo_border.BorderBrush = System.Windows.Media.Brushes.Black;
                    photo_border.Margin = new System.Windows.Thickness(0, 2, 0, 2);
                    photo_border.Child = imagesource;
                    photo_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    photo_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    System.Windows.Controls.Grid.SetRow(photo_border, System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) - 1);
                    System.Windows.Controls.Grid.SetColumn(photo_border, 1);
                    grid_tmp.Children.Add(photo_border);
                }
                    
                // The name goes in column 0, the content in column 1 and the time in column 2, all
                // in the row added for this message.
                System.Windows.Controls.Grid.SetRow(nickname, System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) - 1);
                System.Windows.Controls.Grid.SetColumn(nickname, 0);
                System.Windows.Controls.Grid.SetRow(time_lbl,System.Linq.Enumerable.Count(grid_tmp.RowDefinitions) - 1);
                System.Windows.Controls.Grid.SetColumn(time_lbl, 2);
                grid_tmp.Children.Add(nickname);
                grid_tmp.Children.Add(time_lbl);
            }
            // The rebuilt grid becomes the viewer's content and is scrolled to the end so the
            // newest message is shown.
            SCV.Content = grid_tmp;
            SCV.ScrollToEnd();

            // Set windows ui
            if (!tabItem7.IsSelected) {
                tabItem7.IsSelected = true;
                talk_to(chat_id);
            }

            // The image9 source is compared as a pack URI string. When it matches cont.png, the
            // contact header widgets are made visible and group_user is hidden.
            if (image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/cont.png") {
                ss.Visibility = System.Windows.Visibility.Visible;
                image2.Visibility = System.Windows.Visibility.Visible;
                image11.Visibility = System.Windows.Visibility.Visible;
                label23.Visibility = System.Windows.Visibility.Visible;
                label16.Visibility = System.Windows.Visibility.Visible;
                label17.Visibility = System.Windows.Visibility.Visible;
                ib2.Visibility = System.Windows.Visibility.Visible;
                separator5.Visibility = System.Windows.Visibility.Visible;
                rectangle6.Visibility = System.Windows.Visibility.Visible;
                rectangle5.Height = 140;
                group_user.Visibility = System.Windows.Visibility.Hidden;
            }

            // Both layouts end at the same bottom edge: 138 + 222 = 360 and 37 + 323 = 360. The
            // message viewer is 101 pixels shorter when the header is shown, the same difference
            // as in tabControl3's height.
            if (image2.IsVisible == true || image9.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/cont.png") {
                tabControl3.Height = 222;
                tabControl3.Margin = new System.Windows.Thickness(0, 138, 0, 0);
                r1.Height = 225;
                SCV.Height = 185;
            } else {
                tabControl3.Height = 323;
                tabControl3.Margin = new System.Windows.Thickness(0, 37, 0, 0);
                r1.Height = 326;
                SCV.Height = 286;
            }

            // The controls in this block take the fixed chat layout: the input box is resized, and
            // the image13 to image16 group is shown while the image18 to image21 group and
            // textBox7 are hidden.
            richTextBox2.Height = 95;
            richTextBox2.Margin = new System.Windows.Thickness(0, 191, 0, 0);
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
            // mod is set to "chat", and grid1 replaces tabControl2 in the same area.
            mod = "chat";
            tabControl2.Visibility = Visibility.Hidden;
            grid1.Visibility = Visibility.Visible;
            // Children[0] is the label with nickname and id in parentheses, so the header shows
            // the same text as the list row.
            label15.Content = ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children[0] as System.Windows.Controls.Label).Content.ToString();
            string pic = table_pic[contact_id];
            // An empty stored picture shows the default image. Otherwise the Base64 is decoded,
            // converted, and its handle released in the same order as in set_zero.
            if (pic != "") {
                System.Windows.Controls.Image a = new System.Windows.Controls.Image();
                System.Drawing.Bitmap bm = solvirio_net.BitmapFromBase64(pic);
                IntPtr ptr = bm.GetHbitmap();
                System.Windows.Media.Imaging.BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bm.Width, bm.Height));
                DeleteObject(ptr);
                bm.Dispose();
                image2.Source = bs;
            } else {
                System.Windows.Controls.Image a = new System.Windows.Controls.Image();
                System.Windows.Media.Imaging.BitmapImage nang = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                image2.Source = nang;
            }

            // Children[7] is the hidden plain nickname and Children[1] is the status message built
            // by set_zero.
            label16.Content = ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children[7] as System.Windows.Controls.Label).Content.ToString();
            label23.Text = ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children[1] as System.Windows.Controls.Label).Content.ToString();
            string emo = "";
            emo = ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children[2] as System.Windows.Controls.Image).Source.ToString();
            // The two characters after "ficon_" are the padded status code. For example,
            // ".../gray_heart/ficon_07.png" gives "07". The header icon is always loaded from the
            // heart folder, so it appears in color even for offline contacts.
            emo = emo.Substring(emo.IndexOf("ficon_") + 6, 2);
            System.Windows.Media.Imaging.BitmapImage emoo = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/heart/ficon_" + emo + ".png"));
            image11.Source = emoo;
            // Children[5] holds login_ts and Children[4] holds logout_ts. As in set_zero, the
            // contact is online only when login is strictly later than logout.
            string lin = ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children[5] as System.Windows.Controls.Label).Content.ToString();
            string lout = ((tree_list.Items[table[contact_id]] as System.Windows.Controls.Grid).Children[4] as System.Windows.Controls.Label).Content.ToString();
            bool lstatus = false;
            try {
                if (System.Convert.ToInt32(lin) > System.Convert.ToInt32(lout)) lstatus = true;
            } catch (Exception) {
                lstatus = false;
                lin = "0";
                lout = "0";
            }
            if (lstatus) {
                label17.Content = FindResource("main-online") as string;
            } else {
                // The logout time is converted the same way as message times, and then compared
                // with the current local time field by field.
                DateTime dt_out = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(double.Parse(lout));
                DateTime now = System.DateTime.Now;
                dt_out = dt_out.ToLocalTime();
                if (dt_out.Year == now.Year && dt_out.Month == now.Month && dt_out.Day == now.Day && dt_out.Hour == now.Hour && dt_out.Minute == now.Minute) {
                    label17.Content = FindResource("main-offline-1m") as string;
                }
                // Within the same hour only the minute fields are subtracted. For example, a
                // logout at 10:17 viewed at 10:25 gives 8.
                if (dt_out.Year == now.Year && dt_out.Month == now.Month && dt_out.Day == now.Day && dt_out.Hour == now.Hour && dt_out.Minute != now.Minute) {
                    int temp = now.Minute - dt_out.Minute;
                    label17.Content = FindResource("main-offline-at") as string + temp.ToString() + FindResource("main-offline-1mb");
                }
                // Within the same day only the hour fields are subtracted and the minutes are
                // ignored. For example, a logout at 12:50 viewed at 15:10 gives 3.
                if (dt_out.Year == now.Year && dt_out.Month == now.Month && dt_out.Day == now.Day && dt_out.Hour != now.Hour) {
                    int temp = now.Hour - dt_out.Hour;
                    label17.Content = FindResource("main-offline-at") as string + temp.ToString() + FindResource("main-offline-1hb");
                }
                // On any other day the message shows the year, a two-digit month and a two-digit
                // day with their resource suffixes, followed by a closing parenthesis.
                if (dt_out.Year != now.Year || dt_out.Month != now.Month || dt_out.Day != now.Day) {
                    label17.Content = FindResource("main-offline-at") as string + dt_out.Year + FindResource("main-year") + string.Format("{0:00}", dt_out.Month) + FindResource("main-month") + string.Format("{0:00}", dt_out.Day) + FindResource("main-day") + ")";
                }
            }
        }

        private void textBox6_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
        }
    }
}
