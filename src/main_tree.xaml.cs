/*
 * Manages the contact and group lists and the drag gestures on contact rows. Each contact row is a
 * 340 by 45 Grid whose children are added in a fixed order, with the bordered picture at
 * Children[3]; its ToolTip holds the user id, which the drag and drop handlers read back. The add,
 * delete, open and close actions pass the id through a static field and show a modal dialog. Each
 * then acts only if the matching check flag was set, and resets that flag to false. Row positions
 * come from table (contact id to row index) and group_table (room id to index). After a removal
 * these maps are rebuilt from the server's current lists, while open and close replace a row in
 * place at its existing index.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GMap.NET;
using static LandeVik.MainWindow;
using static LIB_HTTP.http_lib;

namespace LandeVik
{
    /// <summary>
    /// main_tree.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 拖拉放下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void user_row_Drop(object sender, DragEventArgs e)
        {
            // sender is expected to be a row Grid built like the ones in this file, where
            // Children[3] is the Border around the picture.
            Grid tmp = (Grid)sender;
            String id = ((tmp.Children[3] as Border).Child as Image).ToolTip.ToString();
            // drag_user_id was set by DragImage when the drag began, so a match means the picture
            // was dropped back on its own row, and that opens the chat with that user. Drops on
            // other rows do nothing.
            if(id == MainWindow.drag_user_id)
            {
                talk_to(MainWindow.drag_user_id);
            }
        }

        /// <summary>
        /// 開始拖拉
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DragImage(object sender, MouseButtonEventArgs e)
        {
            Grid tmp = (Grid)sender;
            // The id is stored before DoDragDrop, which blocks until the drop ends, so user_row_Drop
            // and group_user_Drop can compare against it or reuse it.
            MainWindow.drag_user_id = ((tmp.Children[3] as Border).Child as Image).ToolTip.ToString();

            // The drag starts from a new Image showing the row's picture, while the data object
            // carries the row Grid itself under typeof(Grid) for group_user_Drop to read back.
            Image false_head = new Image();
            false_head.Source = ((tmp.Children[3] as Border).Child as Image).Source;

            DataObject data = new DataObject(typeof(Grid), tmp);
            DragDrop.DoDragDrop(false_head, data, DragDropEffects.Move);
        }

        /// <summary>
        ///  進行群組
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void group_user_Drop(object sender, DragEventArgs e)
        {
            // Only drags started in DragImage put a Grid under this format, so any other drop, such
            // as a file, is ignored. The id is read from it the same way, through Children[3].
            Grid panelNew = e.Data.GetData(typeof(Grid)) as Grid;
            if (panelNew == null) return;
            // The dragged user's id replaces drag_user_id here as well. That user is invited into
            // the current chat room given by chat_server and chat_id.
            MainWindow.drag_user_id = ((panelNew.Children[3] as Border).Child as Image).ToolTip.ToString();
            string invite_reply = solvirio_net.get_chatroom_invite(MainWindow.drag_user_id, MainWindow.chat_server, MainWindow.chat_id);
            // An empty reply from get_chatroom_invite is treated as a network failure; any other
            // reply counts as success, and the joined message names the invited id.
            if (invite_reply == "")
            {
                MessageBox.Show("sorry! Internet Error!");
            }
            else MessageBox.Show((FindResource("main-groupjoin") as String) + drag_user_id);
        }

        /// <summary>
        /// 用來處理MainMap 中的Zoom set
        /// </summary>
        public void ZoomToFitMarkers()
        {
            // When no rectangle is returned, the zoom is left as it is.
            RectLatLng? r = MainMap.GetRectOfAllMarkers(null);
            if (r.HasValue)
            {
                MainMap.SetZoomToFitRect(r.Value);
            }
        }

        /// <summary>
        /// 刪除user
        /// </summary>
        /// <param name="del_user_id"></param>
        public void del_user_function(string del_user_id)
        {
            // The id goes to the static del_user and the modal dialog runs. The row is removed
            // only if del_user_check is true afterwards, and the flag is reset so the next call
            // starts unconfirmed.
            MainWindow.del_user = del_user_id;
            deluser_pop popup = new deluser_pop();
            popup.Title = (FindResource("main-delto") as String) + MainWindow.del_user;
            popup.ShowDialog();
            if (MainWindow.del_user_check) del_user_tree_list(del_user_id);
            MainWindow.del_user_check = false;
        }

        /// <summary>
        /// 離開group
        /// </summary>
        /// <param name="room_svr"></param>
        /// <param name="room_id"></param>
        public void exit_group_tree_list(string room_svr, string room_id)
        {
            // room_id must already be in group_table; its index is the position of the room's item
            // in group_list.
            int my_index = MainWindow.group_table[room_id];
            group_list.Items.RemoveAt(my_index);
            // After a removal every later item moves up one place, so the map is cleared and
            // rebuilt from get_list_chatroom, numbering rooms 0, 1, 2 in the order the server
            // returns them. It matches group_list only if that order equals the order of the
            // remaining items.
            MainWindow.group_table.Clear();

            List<list_room> my_list_chat_room = new List<list_room>();
            my_list_chat_room = solvirio_net.get_list_chatroom();
            int index = 0;
            foreach (var item in my_list_chat_room)
            {
                MainWindow.group_table.Add(item.room_id, index);
                index++;
            }
        }


        /// <summary>
        /// 刪除user 畫面端
        /// </summary>
        /// <param name="id"></param>
        public void del_user_tree_list(string id)
        {
            // The same index addresses the row in tree_list and the entry in user_pic, so both
            // lists stay parallel; table_pic is keyed by id instead.
            int my_index = MainWindow.table[id];
            tree_list.Items.RemoveAt(my_index);
            MainWindow.table_pic.Remove(id);
            MainWindow.user_pic.RemoveAt(my_index);
            // table is rebuilt from the server's active_user list rather than shifted. For
            // example, with A, B, C at 0, 1, 2 and B deleted, a server list of A, C gives A at 0
            // and C at 1, matching the two rows left.
            MainWindow.table.Clear();

            List<string> my_list_user = new List<string>();
            foreach (var item in MainWindow.solvirio_net.get_list_contact().active_user)
            {
                my_list_user.Add(item.ToString());
            }

            int index = 0;
            for (int i = 0; i < my_list_user.Count; i++)
            {
                string user_id = my_list_user[i];
                MainWindow.table.Add(user_id, index);
                index++;
            }
        }


        /// <summary>
        /// 讓朋友能夠打開
        /// </summary>
        /// <param name="open_user_id"></param>
        public void open_user_function(string open_user_id)
        {
            // Same dialog protocol as del_user_function, through open_user and open_user_check.
            MainWindow.open_user = open_user_id;
            openuser popup = new openuser();
            popup.Title = (FindResource("main-opento") as String) + MainWindow.open_user;
            popup.ShowDialog();
            if (MainWindow.open_user_check)
            {
                open_user_tree_list(open_user_id);
                // If the chat pane is showing this user's conversation, it is re-enabled at once;
                // close_user_function disables it the same way.
                if (this.grid1.Visibility == System.Windows.Visibility.Visible && MainWindow.chat_id == open_user_id) this.grid1.IsEnabled = true;
            }
            MainWindow.open_user_check = false;
        }


        /// <summary>
        /// 讓朋友能夠打開tree
        /// </summary>
        /// <param name="id"></param>
        public void open_user_tree_list(string id)
        {
            // The old row is removed here and the rebuilt one is inserted at the same table index
            // at the end, so the contact keeps its place; id must already be in table.
            tree_list.Items.RemoveAt(MainWindow.table[id]);

            ///畫面BEGIN
            Grid tmpp = new Grid();
            // Every row accepts drops and starts a drag on left button down, which user_row_Drop
            // and DragImage rely on.
            tmpp.AllowDrop = true;
            tmpp.MouseLeftButtonDown += DragImage;
            tmpp.Drop += user_row_Drop;

            tmpp.Width = 340;
            tmpp.Height = 45;
            tmpp.Margin = new Thickness(0, 3, 0, 3);

            // An opened contact's menu offers closing and deleting; the closed row built in
            // close_user_tree_list offers opening instead.
            ContextMenu contextMenu = new ContextMenu();
            tmpp.ContextMenu = contextMenu;

            MenuItem menuItem = new MenuItem();
            menuItem.Header = FindResource("main-closeuser") as String;
            contextMenu.Items.Add(menuItem);

            menuItem.Click += delegate
            {
                close_user_function(id);
            };

            MenuItem menuItem2 = new MenuItem();
            menuItem2.Header = FindResource("main-deluser") as String;
            contextMenu.Items.Add(menuItem2);
            menuItem2.Click += delegate
            {
                del_user_function(id);
            };

            user_status qq = MainWindow.solvirio_net.get_status(id);
            bool is_online = false;
            // A user counts as online when login_ts is greater than logout_ts as integers. For
            // example, login_ts 120 and logout_ts 100 gives online, while equal values give
            // offline, which greys the labels and selects the gray icon and picture.
            if (Convert.ToInt32(qq.login_ts) > Convert.ToInt32(qq.logout_ts)) is_online = true; else is_online = false;
            Label my_user_nickname = new Label();
            my_user_nickname.Content = qq.nickname + " (" + id + ")";
            my_user_nickname.FontSize = 14;
            if (!is_online) my_user_nickname.Foreground = System.Windows.Media.Brushes.Gray;
            my_user_nickname.FontWeight = FontWeights.Bold;
            my_user_nickname.Margin = new Thickness(75, 0, 0, 0);
            // Children are added in a fixed order: 0 nickname, 1 status message, 2 status icon, 3
            // bordered picture, 4 to 7 hidden labels, then the optional message badge and count.
            // The drag handlers rely on index 3.
            tmpp.Children.Add(my_user_nickname);

            Label my_user_msg = new Label();
            my_user_msg.Content = qq.status_msg;
            if (!is_online) my_user_msg.Foreground = System.Windows.Media.Brushes.Gray;
            my_user_msg.FontSize = 12;
            my_user_msg.FontWeight = FontWeights.Bold;
            my_user_msg.HorizontalAlignment = HorizontalAlignment.Left;
            my_user_msg.Margin = new Thickness(75, 15, 0, 0);
            tmpp.Children.Add(my_user_msg);


            Image icon = new Image();
            string icon_no = qq.status.ToString();
            // The status number is padded to two digits for the icon file name: 5 becomes "05" and
            // 12 stays "12". Any negative value ends as "00": "-1" is already two characters and
            // "-12" three, but both parse below zero.
            if (icon_no.Length < 2)
            {
                icon_no = "0" + icon_no;
            }
            if (Convert.ToInt32(icon_no) < 0)
            {
                icon_no = "00";
            }
            string url = "";
            // Online users get an icon from the heart folder, offline users the same number from
            // gray_heart.
            if (is_online) url = "pack://application:,,,/LandeVik;component/heart/ficon_" + icon_no + ".png"; else url = "pack://application:,,,/LandeVik;component/gray_heart/ficon_" + icon_no + ".png";
            BitmapImage myBitmapImage = new BitmapImage(new Uri(url));
            icon.Source = myBitmapImage;
            icon.Width = 24;
            icon.Height = 24;
            icon.HorizontalAlignment = HorizontalAlignment.Left;
            icon.Margin = new Thickness(55, 0, 0, 0);
            tmpp.Children.Add(icon);

            string gg_pic = MainWindow.solvirio_net.get_status_picture(id);
            // An empty picture string selects the bundled default picture. Otherwise the base64
            // picture is decoded in colour for online users and through gray_BitmapFromBase64 for
            // offline ones, then converted through a GDI handle that is released afterwards.
            if (gg_pic != "")
            {
                Image popup_head = new Image();
                System.Drawing.Bitmap tmp_bp;
                if (is_online) tmp_bp = solvirio_net.BitmapFromBase64(gg_pic); else tmp_bp = solvirio_net.gray_BitmapFromBase64(gg_pic);
                IntPtr hbitm = tmp_bp.GetHbitmap();
                System.Windows.Media.Imaging.BitmapSource bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hbitm, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(tmp_bp.Width, tmp_bp.Height));
                DeleteObject(hbitm);
                tmp_bp.Dispose();
                popup_head.Width = 40;
                popup_head.Height = 40;
                popup_head.Source = bmpSource;
                // The ToolTip carries the user id, and user_row_Drop, DragImage and group_user_Drop
                // read it back from here.
                popup_head.ToolTip = id;
                Border border = new Border();
                border.BorderThickness = new Thickness(1, 1, 1, 1);
                border.BorderBrush = Brushes.Black;
                border.Margin = new Thickness(5, 0, 0, 0);
                border.Child = popup_head;
                border.VerticalAlignment = VerticalAlignment.Center;
                border.HorizontalAlignment = HorizontalAlignment.Left;
                tmpp.Children.Add(border);
            }
            else
            {
                Image my_user_head = new Image();
                String border_head_uri = "";
                if (is_online) border_head_uri = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"; else border_head_uri = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72_black.png";
                BitmapImage my_user_headSourcee = new BitmapImage(new Uri(border_head_uri));
                my_user_head.Source = my_user_headSourcee;
                my_user_head.ToolTip = id;
                my_user_head.Width = 40;
                my_user_head.Height = 40;

                Border border = new Border();
                border.BorderThickness = new Thickness(1, 1, 1, 1);
                border.BorderBrush = Brushes.Black;
                border.Margin = new Thickness(5, 0, 0, 0);
                border.Child = my_user_head;
                border.VerticalAlignment = VerticalAlignment.Center;
                border.HorizontalAlignment = HorizontalAlignment.Left;
                tmpp.Children.Add(border);
            }
            // These four hidden labels, at Children[4] to [7], hold logout_ts, login_ts, id and
            // nickname alongside the visible row.
            Label my_user_logout = new Label();
            my_user_logout.Content = qq.logout_ts;
            my_user_logout.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_logout);

            Label my_user_login = new Label();
            my_user_login.Content = qq.login_ts;
            my_user_login.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_login);

            Label my_user_id = new Label();
            my_user_id.Content = id;
            my_user_id.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_id);

            Label my_user_equal = new Label();
            my_user_equal.Content = qq.nickname;
            my_user_equal.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_equal);


            




            /// 訊息-----------

            if (MainWindow.sql_obj.get_msg_counter(MainWindow.login_id, id) != "0")
            {
                // A stored unread counter other than "0" adds a badge image at Children[8] and a
                // white count label at Children[9] showing that counter.
                Image msgball = new Image();
                BitmapImage msgball_source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msgball_18X18.png"));
                msgball.Source = msgball_source;
                msgball.Width = 24;
                msgball.Height = 24;
                msgball.HorizontalAlignment = HorizontalAlignment.Left;
                msgball.VerticalAlignment = VerticalAlignment.Top;
                msgball.Margin = new Thickness(36, -5, 0, 0);
                tmpp.Children.Add(msgball);

                Label my_user_msg_counter = new Label();
                my_user_msg_counter.Content = (MainWindow.sql_obj.get_msg_counter(MainWindow.login_id, id));
                my_user_msg_counter.FontSize = 13;
                my_user_msg_counter.Width = 25;
                my_user_msg_counter.HorizontalContentAlignment = HorizontalAlignment.Center;
                my_user_msg_counter.Foreground = System.Windows.Media.Brushes.White;
                my_user_msg_counter.HorizontalAlignment = HorizontalAlignment.Left;
                my_user_msg_counter.VerticalAlignment = VerticalAlignment.Top;
                my_user_msg_counter.Margin = new Thickness(35, -8, 0, 0);

                tmpp.Children.Add(my_user_msg_counter);
            }
            // The row goes back at the index the old row had, which table still holds because
            // nothing here changes it.
            tree_list.Items.Insert(MainWindow.table[id], tmpp);
        }

        /// <summary>
        /// 我不要朋友能夠打開
        /// </summary>
        /// <param name="close_user_id"></param>
        public void close_user_function(string close_user_id)
        {
            // Same dialog protocol, through close_user and close_user_check. On confirmation the
            // row is rebuilt as closed, and if this user's chat is showing, the chat pane is
            // disabled.
            MainWindow.close_user = close_user_id;
            closeuser popup = new closeuser();
            popup.Title = (FindResource("main-closeto") as String) + MainWindow.close_user;
            popup.ShowDialog();
            if (MainWindow.close_user_check)
            {
                close_user_tree_list(close_user_id);
                if (this.grid1.Visibility == System.Windows.Visibility.Visible && MainWindow.chat_id == close_user_id) this.grid1.IsEnabled = false;
            }
            MainWindow.close_user_check = false;
        }


        /// <summary>
        /// 讓朋友關閉tree
        /// </summary>
        /// <param name="id"></param>
        public void close_user_tree_list(string id)
        {
            // Builds the same row layout as open_user_tree_list, but with a menu offering open and
            // delete, no unread badge, and a close icon added last at Children[8].
            tree_list.Items.RemoveAt(MainWindow.table[id]);

            ///畫面BEGIN
            Grid tmpp = new Grid();
            tmpp.AllowDrop = true;
            tmpp.MouseLeftButtonDown += DragImage;
            tmpp.Drop += user_row_Drop;

            tmpp.Width = 340;
            tmpp.Height = 45;
            tmpp.Margin = new Thickness(0, 3, 0, 3);

            ContextMenu contextMenu = new ContextMenu();
            tmpp.ContextMenu = contextMenu;

            MenuItem menuItem = new MenuItem();

            menuItem.Header = FindResource("main-openuser") as String;
            contextMenu.Items.Add(menuItem);

            menuItem.Click += delegate
            {
                open_user_function(id);
            };



            MenuItem menuItem2 = new MenuItem();
            menuItem2.Header = FindResource("main-deluser") as String;
            contextMenu.Items.Add(menuItem2);
            menuItem2.Click += delegate
            {
                del_user_function(id);
            };


            user_status qq = MainWindow.solvirio_net.get_status(id);
            bool is_online = false;
            // The online test, icon number and picture choice work as in open_user_tree_list.
            if (Convert.ToInt32(qq.login_ts) > Convert.ToInt32(qq.logout_ts)) is_online = true; else is_online = false;
            Label my_user_nickname = new Label();
            my_user_nickname.Content = qq.nickname + " (" + id + ")";
            my_user_nickname.FontSize = 14;
            if (!is_online) my_user_nickname.Foreground = System.Windows.Media.Brushes.Gray;
            my_user_nickname.FontWeight = FontWeights.Bold;
            my_user_nickname.Margin = new Thickness(75, 0, 0, 0);
            tmpp.Children.Add(my_user_nickname);

            Label my_user_msg = new Label();
            my_user_msg.Content = qq.status_msg;
            if (!is_online) my_user_msg.Foreground = System.Windows.Media.Brushes.Gray;
            my_user_msg.FontSize = 12;
            my_user_msg.FontWeight = FontWeights.Bold;
            my_user_msg.HorizontalAlignment = HorizontalAlignment.Left;
            my_user_msg.Margin = new Thickness(75, 15, 0, 0);
            tmpp.Children.Add(my_user_msg);


            Image icon = new Image();
            string icon_no = qq.status.ToString();
            if (icon_no.Length < 2)
            {
                icon_no = "0" + icon_no;
            }
            if (Convert.ToInt32(icon_no) < 0)
            {
                icon_no = "00";
            }
            string url = "";
            if (is_online) url = "pack://application:,,,/LandeVik;component/heart/ficon_" + icon_no + ".png"; else url = "pack://application:,,,/LandeVik;component/gray_heart/ficon_" + icon_no + ".png";
            BitmapImage myBitmapImage = new BitmapImage(new Uri(url));
            icon.Source = myBitmapImage;
            icon.Width = 24;
            icon.Height = 24;
            icon.HorizontalAlignment = HorizontalAlignment.Left;
            icon.Margin = new Thickness(55, 0, 0, 0);
            tmpp.Children.Add(icon);

            string gg_pic = MainWindow.solvirio_net.get_status_picture(id);
            if (gg_pic != "")
            {
                Image popup_head = new Image();
                System.Drawing.Bitmap tmp_bp;
                if (is_online) tmp_bp = solvirio_net.BitmapFromBase64(gg_pic); else tmp_bp = solvirio_net.gray_BitmapFromBase64(gg_pic);
                IntPtr hbitm = tmp_bp.GetHbitmap();
                System.Windows.Media.Imaging.BitmapSource bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hbitm, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(tmp_bp.Width, tmp_bp.Height));
                DeleteObject(hbitm);
                tmp_bp.Dispose();
                popup_head.Width = 40;
                popup_head.Height = 40;
                popup_head.Source = bmpSource;
                popup_head.ToolTip = id;
                Border border = new Border();
                border.BorderThickness = new Thickness(1, 1, 1, 1);
                border.BorderBrush = Brushes.Black;
                border.Margin = new Thickness(5, 0, 0, 0);
                border.Child = popup_head;
                border.VerticalAlignment = VerticalAlignment.Center;
                border.HorizontalAlignment = HorizontalAlignment.Left;
                tmpp.Children.Add(border);
            }
            else
            {
                Image my_user_head = new Image();
                string border_head_uri = "";
                if (is_online) border_head_uri = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"; else border_head_uri = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72_black.png";
                BitmapImage my_user_headSourcee = new BitmapImage(new Uri(border_head_uri));
                my_user_head.Source = my_user_headSourcee;
                my_user_head.ToolTip = id;
                my_user_head.Width = 40;
                my_user_head.Height = 40;

                Border border = new Border();
                border.BorderThickness = new Thickness(1, 1, 1, 1);
                border.BorderBrush = Brushes.Black;
                border.Margin = new Thickness(5, 0, 0, 0);
                border.Child = my_user_head;
                border.VerticalAlignment = VerticalAlignment.Top;
                border.HorizontalAlignment = HorizontalAlignment.Left;
                tmpp.Children.Add(border);
            }
            Label my_user_logout = new Label();
            my_user_logout.Content = qq.logout_ts;
            my_user_logout.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_logout);

            Label my_user_login = new Label();
            my_user_login.Content = qq.login_ts;
            my_user_login.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_login);

            Label my_user_id = new Label();
            my_user_id.Content = id;
            my_user_id.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_id);

            Label my_user_equal = new Label();
            my_user_equal.Content = qq.nickname;
            my_user_equal.Visibility = Visibility.Hidden;
            tmpp.Children.Add(my_user_equal);

            // The close icon marks the row as closed and is the only child after the four hidden
            // labels.
            Image closeball = new Image();
            BitmapImage closeball_source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/closeicon.png"));
            closeball.Source = closeball_source;
            closeball.Width = 24;
            closeball.Height = 24;
            closeball.HorizontalAlignment = HorizontalAlignment.Left;
            closeball.Margin = new Thickness(36, 23, 0, 0);

            tmpp.Children.Add(closeball);





            // Reinserted at the contact's existing table index.
            tree_list.Items.Insert(MainWindow.table[id], tmpp);
        }

        private void clean_user_tree_list()
        {
        }

        /// <summary>
        /// 按下用戶輸入
        /// </summary>
        /// <param name="id"></param>
        private void add_user_function(string id)
        {
            // A contact already in table is only reported; anyone else is offered as a contact.
            if (table.ContainsKey(id))
            {
                MessageBox.Show(this.FindResource("main-added") as String);
                return;
            }
            // Same dialog protocol as the other actions, through add_user and add_user_check; only
            // a confirmed add builds the row with add_user_tree_list.
            MainWindow.add_user = id;
            adduser_pop popup = new adduser_pop();

            popup.Title = (FindResource("main-addto") as String) + id;
            popup.ShowDialog();
            if (MainWindow.add_user_check)
            {
                add_user_tree_list(id);
            }
            MainWindow.add_user_check = false;
        }
    }
}
