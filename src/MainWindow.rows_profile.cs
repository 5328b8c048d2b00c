/*
 * Builds and maintains the rows of the main window's friend and group lists, and drives the
 * own-profile tab. Group and user rows are WPF Grids built in code from lookups on solvirio_net
 * and appended to group_list or tree_list. Each row's list position is stored in group_table or
 * table under its id, which lets set_zero_group later replace a group row in place. Pictures
 * arrive as base64, pass through a GDI HBITMAP into a WPF BitmapSource, and fall back to a
 * packaged default image when the string is empty. The profile part fills fields from id_info,
 * uploads a resized picture, password or info changes, and click_exit runs the logout and relogin
 * cycle through nested dispatcher frames.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Adds one row for a group chat at the end of group_list. The row's position is recorded
        /// in group_table before it is appended. That stored value is the index the row lands at
        /// only as long as each group id is added once and every row goes through this append.
        /// set_zero_group uses that index to swap the row out.
        /// </summary>
        public void add_group_tree_list(string room_svr, string id)
        {
            // The lookup supplies the room's type, name and picture. An empty room_type makes the
            // method return before anything is created, stored or counted.
            LIB_HTTP.http_lib.chatroom_who_data chatroom_who_data = solvirio_net.get_chatroom_who(room_svr, id);
            if (chatroom_who_data.room_type == "") return;
            // Called with the logged-in account and the room id, before any UI is built, and only
            // when the lookup found a room.
            sql_obj.init_counter_db(login_id, id);

            System.Windows.Controls.Grid list_grid = new System.Windows.Controls.Grid();
            // Releasing the left button anywhere on the row opens the room through chatroom_to.
            // The room server and id are captured by the lambda, not read back from the row.
            list_grid.MouseLeftButtonUp += ((object a, MouseButtonEventArgs d) =>
            {
                System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)a;
                Dictionary<string, System.Windows.Media.Animation.Storyboard> storyboard_dict = new Dictionary<string, System.Windows.Media.Animation.Storyboard>();
                storyboard_dict["Storyboard_show_group_page"] = this.FindResource("Storyboard_show_group_page") as System.Windows.Media.Animation.Storyboard;
                storyboard_dict["Storyboard_chat_msg_at_right"] = this.FindResource("Storyboard_chat_msg_at_right") as System.Windows.Media.Animation.Storyboard;
                storyboard_dict["Storyboard_show_group_price"] = this.FindResource("Storyboard_show_group_price") as System.Windows.Media.Animation.Storyboard;

                chatroom_to(room_svr, id);
            });

            // my_id is read before the insert. With three groups already listed, Count is 3, and
            // the new row, appended at the end, sits at index 3.
            int my_id = group_table.Count;
            group_table[id] = my_id;
            list_grid.Width = 340;
            list_grid.Height = 45;
            list_grid.Margin = new Thickness(0, 3, 0, 3);

            // Rename is added before exit, so the context menu lists them in that order.
            System.Windows.Controls.ContextMenu mouse_right_fm = new System.Windows.Controls.ContextMenu();
            System.Windows.Controls.MenuItem delete_gp = new System.Windows.Controls.MenuItem();
            delete_gp.Header = this.FindResource("main-exitgroup") as string;
            delete_gp.Click += ((object a, System.Windows.RoutedEventArgs b) =>
            {
                // Only an OK button is offered; the exitgroup dialog that follows asks for the
                // choice.
                MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-exitgroup-quest") as string, "", MessageBoxButton.OK);
                exit_group(room_svr, id);
            });

            System.Windows.Controls.MenuItem rename_gp = new System.Windows.Controls.MenuItem();
            rename_gp.Header = this.FindResource("main-renamegroup") as string;
            rename_gp.Click += ((object a, System.Windows.RoutedEventArgs b) =>
            {
                rename_group(room_svr, id);
            });
            mouse_right_fm.Items.Add(rename_gp);
            mouse_right_fm.Items.Add(delete_gp);
            list_grid.ContextMenu = mouse_right_fm;

            System.Windows.Controls.Label group_name = new System.Windows.Controls.Label();
            String new_room_name = chatroom_who_data.room_name;
            group_name.Content = new_room_name;
            group_name.FontSize = 14;
            group_name.FontWeight = FontWeights.Bold;
            // The 75-pixel left margin keeps the name clear of the 40-pixel picture, its 5-pixel
            // margin and its border at the left of the row.
            group_name.Margin = new Thickness(75, 0, 0, 0);
            list_grid.Children.Add(group_name);

            System.Windows.Controls.Image House_Image = new System.Windows.Controls.Image();
            House_Image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            House_Image.VerticalAlignment = VerticalAlignment.Center;
            House_Image.Width = 40;
            House_Image.Height = 40;

            string chatroom_pic = chatroom_who_data.room_pic;
            // An empty room_pic falls back to the packaged default group picture.
            if (chatroom_pic != "")
            {
                System.Drawing.Bitmap basebmp = solvirio_net.BitmapFromBase64(chatroom_pic);
                // GetHbitmap makes a GDI bitmap that the caller must free. DeleteObject releases
                // it once the BitmapSource has been built from it, and Dispose releases the
                // System.Drawing bitmap. Skipping either one leaves a native resource behind for
                // every row built.
                System.IntPtr basebitMapIntPtr = basebmp.GetHbitmap();

                System.Windows.Media.Imaging.BitmapSource baseBitmapSource;

                baseBitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        basebitMapIntPtr, System.IntPtr.Zero, System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(basebmp.Width, basebmp.Height));
                DeleteObject(basebitMapIntPtr);
                basebmp.Dispose();

                House_Image.Source = baseBitmapSource;
            }
            else
            {
                var cc = "pack://application:,,,/LandeVik;component/Images/g_photo_40X40.png";
                var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(cc));
                House_Image.Source = bitmap;
            }

            System.Windows.Controls.Border image_border = new System.Windows.Controls.Border();
            image_border.BorderThickness = new Thickness(1, 1, 1, 1);
            image_border.BorderBrush = System.Windows.Media.Brushes.Black;
            image_border.Margin = new Thickness(5, 0, 0, 0);
            image_border.Child = House_Image;
            image_border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            image_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            list_grid.Children.Add(image_border);

            // A hidden label carries the room id inside the row, so code that holds only the Grid
            // can tell which room it is.
            System.Windows.Controls.Label stat_id = new System.Windows.Controls.Label();
            stat_id.Content = id;
            stat_id.Visibility = Visibility.Hidden;
            list_grid.Children.Add(stat_id);


            group_list.Items.Add(list_grid);

        }
        /// <summary>
        /// 加一個用戶
        /// </summary>
        /// <param name="id"></param>
        public void add_user_tree_list(string id)
        {
            // Builds one friend row in tree_list. The row holds drag and drop handlers, a close
            // and delete menu, the name and status message, a heart icon for the status, the
            // friend's picture, and hidden labels with timestamps, id and nickname. Gray text and
            // pictures mark a friend who is offline.
            sql_obj.init_counter_db(login_id, id);
            System.Windows.Controls.Grid list_grid = new System.Windows.Controls.Grid();
            // The row accepts drops, which reach user_row_Drop, and hands a left press to
            // DragImage.
            list_grid.AllowDrop = true;
            list_grid.MouseLeftButtonDown += new MouseButtonEventHandler(this.DragImage);
            list_grid.Drop += new System.Windows.DragEventHandler(this.user_row_Drop);

            //掉轉循序用
            int my_id = table.Count;
            // table maps the user id to the row's index in tree_list. The index is the count taken
            // before the insert, the same scheme as group_table.
            table[id] = my_id;

            list_grid.Width = 340;
            list_grid.Height = 45;
            list_grid.Margin = new Thickness(0, 3, 0, 3);

            System.Windows.Controls.ContextMenu mouse_right_fm = new System.Windows.Controls.ContextMenu();
            list_grid.ContextMenu = mouse_right_fm;

            System.Windows.Controls.MenuItem close_fm = new System.Windows.Controls.MenuItem();
            close_fm.Header = this.FindResource("main-closeuser") as string;
            mouse_right_fm.Items.Add(close_fm);
            close_fm.Click += ((object a, System.Windows.RoutedEventArgs b) =>
            {
                // The clicked item's parent menu reports, through PlacementTarget, the row it was
                // opened on. The action itself uses the captured id instead.
                System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)((System.Windows.Controls.ContextMenu)((System.Windows.Controls.MenuItem)a).Parent).PlacementTarget;
                MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-close-quest") as string, "",
                                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                // Only Yes calls close_user_function for this id. No leaves the row as it is.
                switch (err_box)
                {
                    case MessageBoxResult.Yes:
                        // YES
                        close_user_function(id);
                        break;
                    case MessageBoxResult.No:
                        // NO
                        break;
                }
            });
            System.Windows.Controls.MenuItem remove_fr = new System.Windows.Controls.MenuItem();
            remove_fr.Header = this.FindResource("main-deluser") as string;
            mouse_right_fm.Items.Add(remove_fr);
            remove_fr.Click += ((object a, System.Windows.RoutedEventArgs b) =>
            {
                System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)((System.Windows.Controls.ContextMenu)((System.Windows.Controls.MenuItem)a).Parent).PlacementTarget;
                MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-deluser-quest") as string, "",
                                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                // Same confirm pattern, but Yes calls del_user_function for the captured id.
                switch (err_box)
                {
                    case MessageBoxResult.Yes:
                        // YES
                        del_user_function(id);
                        break;
                    case MessageBoxResult.No:
                        // NO
                        break;
                }
            });

            // 狀態顯示
            LIB_HTTP.http_lib.user_status my_user_status = solvirio_net.get_status(id);

            bool is_online=false;
            // A friend counts as online only when the last login timestamp is strictly greater
            // than the last logout one. Login 1700 with logout 1600 gives online; equal values
            // give offline. Both are converted to Int32 before comparing.
            if (System.Convert.ToInt32(my_user_status.login_ts) > System.Convert.ToInt32(my_user_status.logout_ts))
            {
                is_online = true;
            }
            else
            {
                is_online = false;
            }

            System.Windows.Controls.Label name = new System.Windows.Controls.Label();
            name.Content = my_user_status.nickname + " ("+id+")";
            name.FontSize = 14;
            // Offline friends get gray name and status text; online ones keep the default
            // foreground.
            if (!is_online) name.Foreground = System.Windows.Media.Brushes.Gray;
            name.FontWeight = FontWeights.Bold;
            name.FontWeight = FontWeights.Bold;
            name.Margin = new Thickness(75, 0, 0, 0);
            list_grid.Children.Add(name);

            System.Windows.Controls.Label state = new System.Windows.Controls.Label();
            state.Content = my_user_status.status_msg;
            if (!is_online) state.Foreground = System.Windows.Media.Brushes.Gray;
            state.FontSize = 12;
            state.FontWeight = FontWeights.Bold;
            state.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            state.Margin = new Thickness(75, 15, 0, 0);
            list_grid.Children.Add(state);

            System.Windows.Controls.Image Heart_Image = new System.Windows.Controls.Image();
            // The status number becomes a two-digit icon name: 5 becomes "05" and 12 stays "12". A
            // value of 100 or more keeps all its digits. "-1" is not padded because it already has
            // two characters, but the check below maps it to "00", as it does "-12".
            string icon_no = my_user_status.status.ToString();
            if (icon_no.Length < 2)
            {
                icon_no = "0" + icon_no;
            }
            if (System.Convert.ToInt32(icon_no) < 0)
            {
                icon_no = "00";
            }
            string heart_uri = "";

            // Online and offline pick the same file name from the heart and gray_heart folders, so
            // each status number needs an icon in both.
            if (is_online)
                heart_uri = "pack://application:,,,/LandeVik;component/heart/ficon_" + icon_no + ".png";
            else
                heart_uri = "pack://application:,,,/LandeVik;component/gray_heart/ficon_" + icon_no + ".png";

            var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(heart_uri));
            Heart_Image.Source = bitmap;
            Heart_Image.Width = 24;
            Heart_Image.Height = 24;
            Heart_Image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // The 24-pixel heart sits 55 pixels from the left, beside the picture and under the
            // start of the text at 75.
            Heart_Image.Margin = new Thickness(55, 0, 0, 0);
            list_grid.Children.Add(Heart_Image);

            BitmapSource baseBitmapSource;
            string baseString;
            // The base64 picture is cached before the empty check, so an empty string is also
            // stored in user_pic, table_pic and the local database. user_pic gains one entry per
            // call, even for an id it already holds.
            baseString = solvirio_net.get_status_picture(id);
            user_pic_data user_pic_back = new user_pic_data();
            user_pic_back.id = id;
            user_pic_back.pic_str = baseString;
            user_pic.Add(user_pic_back);
            table_pic[id] = baseString;
            sql_obj.set_map_pic(login_id, id, baseString);

            if (baseString != "")
            {
                System.Windows.Controls.Image House_Image = new System.Windows.Controls.Image();
                System.Drawing.Bitmap basebmp;
                // Offline friends get the picture decoded through gray_BitmapFromBase64, online
                // ones the plain decode. The handle release below follows the same pattern as the
                // group rows.
                if (is_online)
                    basebmp = solvirio_net.BitmapFromBase64(baseString);
                else
                    basebmp = solvirio_net.gray_BitmapFromBase64(baseString);
                System.IntPtr basebitMapIntPtr = basebmp.GetHbitmap();
                baseBitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                       basebitMapIntPtr, System.IntPtr.Zero, System.Windows.Int32Rect.Empty,
                       System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(basebmp.Width, basebmp.Height));
                DeleteObject(basebitMapIntPtr);
                basebmp.Dispose();
                House_Image.Width = 40;
                House_Image.Height = 40;
                House_Image.Source = baseBitmapSource;
                // The tooltip shows the user id on hover, for both the stored picture and the
                // default one.
                House_Image.ToolTip = id;

                System.Windows.Controls.Border image_border = new System.Windows.Controls.Border();
                image_border.BorderThickness = new Thickness(1, 1, 1, 1);
                image_border.BorderBrush = System.Windows.Media.Brushes.Black;
                image_border.Margin = new Thickness(5, 0, 0, 0);
                image_border.Child = House_Image;
                image_border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                image_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                list_grid.Children.Add(image_border);
            }
            else
            {
                System.Windows.Controls.Image House_Image = new System.Windows.Controls.Image();
                string head_uri = "";
                // Without a stored picture, the default head image is chosen by online state: one
                // file for online and another for offline.
                if (is_online)
                    head_uri = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png";
                else
                    head_uri = "pack://application:,,,/LandeVik;component/Images/i_photo_72X72_black.png";
                var bitmap1 = new System.Windows.Media.Imaging.BitmapImage(new Uri(head_uri));
                House_Image.Source = bitmap1;

                House_Image.Width = 40;
                House_Image.Height = 40;
                House_Image.ToolTip = id;

                System.Windows.Controls.Border image_border = new System.Windows.Controls.Border();
                image_border.BorderThickness = new Thickness(1, 1, 1, 1);
                image_border.BorderBrush = System.Windows.Media.Brushes.Black;
                image_border.Margin = new Thickness(5, 0, 0, 0);
                image_border.Child = House_Image;
                image_border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                image_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                list_grid.Children.Add(image_border);
            }

            // logout_ts;
            System.Windows.Controls.Label logout_ts_Label = new System.Windows.Controls.Label();
            // Four hidden labels follow, in the order logout_ts, login_ts, id, nickname. They come
            // after the name, status message, heart and picture border, so every friend row's
            // children keep this fixed order.
            logout_ts_Label.Content = my_user_status.logout_ts;
            logout_ts_Label.Visibility = Visibility.Hidden;
            list_grid.Children.Add(logout_ts_Label);

            // login_ts;
            System.Windows.Controls.Label login_ts_Label = new System.Windows.Controls.Label();
            login_ts_Label.Content = my_user_status.login_ts;
            login_ts_Label.Visibility = Visibility.Hidden;
            list_grid.Children.Add(login_ts_Label);

            // id;
            System.Windows.Controls.Label id_Label = new System.Windows.Controls.Label();
            id_Label.Content = id;
            id_Label.Visibility = Visibility.Hidden;
            list_grid.Children.Add(id_Label);

            // nickname;
            System.Windows.Controls.Label nickname_Label = new System.Windows.Controls.Label();
            nickname_Label.Content = my_user_status.nickname;
            nickname_Label.Visibility = Visibility.Hidden;
            list_grid.Children.Add(nickname_Label);


            tree_list.Items.Add(list_grid);
        }
        /// <summary>
        /// 碰到灰階的擺放
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public Bitmap GetGrayBitmap(Bitmap bmp)
        {
            // Converts the bitmap in place and returns the same object, so the caller's bitmap is
            // changed too. Each pixel becomes the integer mean of its red, green and blue: (255,
            // 0, 0) gives 85. FromArgb with three values sets alpha to 255, so transparent pixels
            // turn opaque. SetPixel does not accept indexed pixel formats, so such bitmaps need
            // converting first.
            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    System.Drawing.Color color = bmp.GetPixel(x, y);
                    int avg = (color.R + color.G + color.B) / 3;
                    bmp.SetPixel(x, y, System.Drawing.Color.FromArgb(avg, avg, avg));
                }
            }
            return bmp;
        }

        /// <summary>
        /// Runs the logout and relogin cycle on the UI thread. After showing the login window, it
        /// pushes a nested DispatcherFrame. This handler stays suspended inside that frame while
        /// the window keeps processing messages, until other code sets mframe.Continue to false. It
        /// then either closes everything when close_all is set, or waits on _waitHandle1 and
        /// rebuilds the main window for the new login.
        /// </summary>
        private void click_exit(object sender, RoutedEventArgs e)
        {
            // Logs out, stops the background work flag, closes the open chat and resets both
            // ref_mids before showing the login window.
            this.Visibility = Visibility.Hidden;
            solvirio_net.get_renew_logout();

            relogin = true;//是否為relogin
            this.Visibility = Visibility.Hidden;
            // threading is cleared here and set back to true only after the relogin has finished
            // rebuilding the window.
            threading = false;
            solvirio_net.ref_mid_get = "0";
            solvirio_net.ref_mid_fetch = "0";
            grid1.Visibility = Visibility.Hidden;
            chat_id = "";
            // Invoke returns only after the action has run, so the login window is already shown
            // when the frame below is pushed.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.login_win.Show();
            }));
            System.Diagnostics.Debug.Print("new mframe");
            mframe = new DispatcherFrame();
            // PushFrame does not return until mframe.Continue is set to false. Input to the login
            // window is handled meanwhile inside this frame.
            Dispatcher.PushFrame(mframe);
            System.Diagnostics.Debug.Print("close? "+close_all.ToString());
            // close_all is checked right after the frame ends, and again inside the dispatched
            // block after the wait. A close requested at either point shuts both windows.
            if (close_all)
            {
                mframe.Continue = false;
                this.login_win.Close();
                this.Close();
            }
            else
            {
                System.Diagnostics.Debug.Print("end mframe");
                // WaitOne blocks the UI thread itself until _waitHandle1 is signalled, so the
                // signal has to come from another thread.
                _waitHandle1.WaitOne();
                System.Diagnostics.Debug.Print("end waitHandle1");
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (close_all)
                    {
                        mframe.Continue = false;
                        this.login_win.Close();
                        this.Close();
                    }
                    else
                    {
                        System.Diagnostics.Debug.Print("begin startMainWindow");
                        push_url = "http://" + id_info["push_domain"] + ":" + id_info["push_port"] + "/geosns/hook";
                        // The old friend and group rows are cleared before reload_info and
                        // heart_load refill the profile for the account now in id_info.
                        clean_tree_list();
                        System.Diagnostics.Debug.Print("end clean_tree_list");
                        clean_tree_group();
                        System.Diagnostics.Debug.Print("end clean_tree_group");
                        reload_info();
                        System.Diagnostics.Debug.Print("end reload_info");
                        heart_load();
                        System.Diagnostics.Debug.Print("end heart_load");

                        // The last location is read from sql_obj three times: once for zoom, and
                        // once each for latitude and longitude, which are stored as strings and
                        // parsed here.
                        MainMap.Zoom = sql_obj.get_last_loc(login_id).zoom;
                        MainMap.DragButton = MouseButton.Left;
                        MainMap.Position = new GMap.NET.PointLatLng(double.Parse(sql_obj.get_last_loc(login_id).lat), double.Parse(sql_obj.get_last_loc(login_id).lon));

                        // Only after everything is rebuilt is the renewed login sent and threading
                        // switched back on. Then the login window is hidden and this one shown.
                        solvirio_net.get_renew_login();
                        threading = true;
                        mframe.Continue = false;
                        this.login_win.Visibility = Visibility.Hidden;
                        this.Visibility = Visibility.Visible;
                    }
                }));

                System.Diagnostics.Debug.Print("new mframe");
                // Blocks again until another handler ends this frame.
                mframe = new DispatcherFrame();
                Dispatcher.PushFrame(mframe);
                System.Diagnostics.Debug.Print("end mframe");
                System.Diagnostics.Debug.Print("end waitHandle1");
                System.Diagnostics.Debug.Print("push");
            }
        }

        /// <summary>
        /// Fills the profile: status message, profile boxes, own picture, nickname and title.
        /// </summary>
        public void reload_info()
        {
            // Needs id_info filled for the current login, since each value is read by key.
            // click_exit calls this again after a relogin, which overwrites any unsaved edits in
            // these boxes.
            label21.Content = id_info["status_msg"];
            textBox1.Text = id_info["fullname"];
            textBox2.Text = id_info["status_msg"];
            textBox3.Text = id_info["city"];
            textBox4.Text = id_info["phone_no"];
            textBox5.Text = id_info["birthday_year"];
            textBox9.Text = id_info["birthday_month"];
            textBox10.Text = id_info["birthday_day"];
            textBox11.Text = id_info["nickname"];

            // The own picture is fetched from the server on each call. One BitmapSource is shared
            // by image3, image1 and me_pic, and an empty string puts the default head picture in
            // all three.
            string my_picture = solvirio_net.get_my_picture();
            if (my_picture != "")
            {
                System.Drawing.Bitmap my_bmp = solvirio_net.BitmapFromBase64(my_picture);
                IntPtr bitMapIntPtr = my_bmp.GetHbitmap();
                System.Windows.Media.Imaging.BitmapSource BitmapSource =
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    bitMapIntPtr, System.IntPtr.Zero, System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions
                    .FromWidthAndHeight(my_bmp.Width, my_bmp.Height));
                DeleteObject(bitMapIntPtr);
                my_bmp.Dispose();

                image3.Source = image1.Source = me_pic.Source = BitmapSource;
            }
            else
            {
                var newbitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                image3.Source = image1.Source = me_pic.Source = newbitmap;
            }
            label20.Content = id_info["nickname"];
            // The window title ends with login_id, so it follows the account after a relogin.
            this.Title = "LandeVik - SolviRio - "+login_id;
        }

        /// <summary>
        /// Shows the own heart from the status given at login.
        /// </summary>
        public void heart_load()
        {
            // Same two-digit rule as the friend rows: "7" gives "07" and a negative status gives
            // "00". Only the colored heart folder is used here.
            string icon_no = id_info["status"];
            if (icon_no.Length < 2)
            {
                icon_no = "0" + icon_no;
            }
            if (System.Convert.ToInt32(icon_no) < 0)
            {
                icon_no = "00";
            }
            var hert_bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/LandeVik;component/heart/ficon_"+icon_no+".png"));
            image4.Source = hert_bitmap;
        }

        private void click_about(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the about window is closed.
            aboutgeome aboutgeome =new aboutgeome();
            aboutgeome.Title = this.FindResource("main-about") as string;
            aboutgeome.ShowDialog();
        }
        // 修改密碼
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // The template swap with 50 ms and 100 ms sleeps draws a pressed look and then the
            // normal one. The sleeps run on the UI thread, so the window does not respond for
            // about 150 ms per click.
            button2.Template = this.FindResource("GlassButton_click") as System.Windows.Controls.ControlTemplate;
            button2.Refresh();
            System.Threading.Thread.Sleep(50);
            button2.Template = this.FindResource("GlassButton") as System.Windows.Controls.ControlTemplate;
            button2.Refresh();
            System.Threading.Thread.Sleep(100);
            // All three password boxes must be filled. passwordBox2 must equal passwordBox3 before
            // anything is sent. passwordBox1 goes as the first argument and passwordBox2 as the
            // second.
            if (passwordBox1.Password != "" && passwordBox2.Password != "" && passwordBox3.Password != "")
            {
                if (passwordBox2.Password != passwordBox3.Password)
                {
                    MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-3-newpserr") as string);
                }
                else
                {
                    string ret = solvirio_net.get_renew_password(passwordBox1.Password, passwordBox2.Password);
                    // An empty reply is taken as a network failure. Otherwise the reply is parsed
                    // as JSON and its err field picks the message.
                    if (ret == "") { MessageBox.Show("sorry! Internet Error!"); return; }
                    JObject jsonObj = JObject.Parse(ret);
                    string err;
                    JToken value;
                    jsonObj.TryGetValue("err", out value);
                    err = value.ToString();
                    // Only err values -4, -3 and 0 show a message, each through its own resource
                    // string. Any other value shows nothing.
                    if (err == "-4")
                    {
                        MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-3-oldpserr") as string);
                    }
                    else if (err == "-3")
                    {
                        MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-3-psshort") as string);
                    }
                    else if (err == "0")
                    {
                        MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-3-ok") as string);
                    }
                }
            }
            else
            {
                MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-3-lost") as string);
            }
        }

        /// <summary>
        /// 圖片
        /// </summary>
        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens unless ShowDialog returns true, which it does only when a file was
            // chosen. Cancelling gives false.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".png;.jpg"; // Default file extension
            dlg.Filter = "Image Files (*.png, *.jpg , *.gif)|*.png;*.jpg;*.gif"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                string openfile = dlg.FileName;
                // 檔名
                string savefile = db_local + "\\temp.jpg";
                // The chosen file is scaled to fit 128x128, re-encoded as JPEG into temp.jpg
                // and uploaded as base64, whatever the input format.
                System.Drawing.Bitmap resized = ResizeImage(openfile, 128, 128);
                // The resized bitmap goes through the same HBITMAP route as the list pictures. The
                // resulting BitmapSource is both encoded for upload and shown.
                IntPtr bitMapIntPtr = resized.GetHbitmap();
                System.Windows.Media.Imaging.BitmapSource BitmapSource = 
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    bitMapIntPtr, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, 
                    System.Windows.Media.Imaging.BitmapSizeOptions
                    .FromWidthAndHeight(resized.Width, resized.Height));
                DeleteObject(bitMapIntPtr);
                resized.Dispose();

                // FileMode.Create overwrites any earlier temp.jpg in db_local. The stream is
                // closed before the file is read back, so ReadAllBytes sees the finished JPEG.
                System.IO.FileStream stream = new System.IO.FileStream(savefile, System.IO.FileMode.Create);
                System.Windows.Media.Imaging.JpegBitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(BitmapSource));
                encoder.Save(stream);

                stream.Close();
                // The whole JPEG is sent as one base64 string. On an empty reply the pictures stay
                // unchanged and temp.jpg remains on disk. On success image1 and image3 show the
                // new picture and temp.jpg is deleted; me_pic is not updated here.
                string ret = solvirio_net.get_renew_picture(Convert.ToBase64String(System.IO.File.ReadAllBytes(savefile)));
                if (ret == "") { MessageBox.Show("sorry! Internet Error!"); }
                else
                {
                    image1.Source = image3.Source =BitmapSource;
                    //刪除
                    System.IO.File.Delete(savefile);
                    MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-2-pic-ok") as string);
                }
            }
        }


        //剪裁图像
        private System.Drawing.Bitmap ResizeImage(string file, int maxWidth, int maxHeight)
        {
            // wRatio is width over height, so the longer side is cut to its maximum and the
            // other follows: 640x480 gives 128x96 and 100x1000 gives 13x128. An image within
            // both maxima keeps its size.
            System.Drawing.Bitmap orgImage = new System.Drawing.Bitmap(file);
            // The caller receives a new bitmap and must dispose it. The source bitmap is disposed
            // here, which also releases the file that the Bitmap constructor keeps open.
            int newWidth = orgImage.Width;
            int newHeight = orgImage.Height;
            double wRatio = (double)orgImage.Width / orgImage.Height;
            // A square image has wRatio 1 and takes the width branch: 300x300 gives 128x128.
            if (wRatio >= 1 && orgImage.Width > maxWidth)
            {
                newWidth = maxWidth;
                newHeight = (int)Math.Round(newWidth / wRatio);
            }
            else if (wRatio < 1 && orgImage.Height > maxHeight)
            {
                newHeight = maxHeight;
                newWidth = (int)Math.Round(newHeight * wRatio);
            }
            // new thumb image
            System.Drawing.Bitmap newThumbImg = new System.Drawing.Bitmap(orgImage, newWidth, newHeight);
            // new graphics
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newThumbImg);

            // sets the resize quality
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

            // draws resized image to the exact width and height
            g.DrawImage(orgImage, 0, 0, newThumbImg.Width, newThumbImg.Height);
            g.Dispose();

            orgImage.Dispose();

            return newThumbImg;
        }

        /// <summary>
        /// 沖洗用戶資訊
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Same pressed-look flash and UI-thread sleeps as button2_Click.
            button1.Template = this.FindResource("GlassButton_click") as System.Windows.Controls.ControlTemplate;
            button1.Refresh();
            System.Threading.Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as System.Windows.Controls.ControlTemplate;
            button1.Refresh();
            System.Threading.Thread.Sleep(100);
            // 用戶資訊
            string ret = solvirio_net.get_renew_info(textBox1.Text, textBox3.Text, textBox4.Text, textBox5.Text, textBox9.Text, textBox10.Text, textBox11.Text);
            if (ret == "") { MessageBox.Show("sorry! Internet Error!"); }
            else
            {
                // 動態文字
                solvirio_net.get_renew_status_msg(textBox2.Text);
                // The nickname and status labels are updated from the boxes, not from a server
                // reply.
                label20.Content = textBox11.Text;
                label21.Content = textBox2.Text;
                MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-tab-2-ok") as string);
            }
        }

        /// <summary>
        /// Replaces an existing group row with a freshly built one; rename_group calls it to show
        /// the new name. It returns without change when the id is not in group_table or the room
        /// lookup gives an empty room_type. The old row is removed and the new one inserted at the
        /// same index, so group_table and the positions of other rows stay as they were. Unlike
        /// add_group_tree_list, it leaves the counter database and group_table alone and aligns the
        /// picture border to the top.
        /// </summary>
        public void set_zero_group(string room_svr,string id)
        {
            if(!group_table.ContainsKey(id))return;
            LIB_HTTP.http_lib.chatroom_who_data chatroom_who_data = solvirio_net.get_chatroom_who(room_svr, id);
            if (chatroom_who_data.room_type == "") return;
            // RemoveAt and the Insert at the end use the same stored index, which must still match
            // the row's place in group_list.
            group_list.Items.RemoveAt(group_table[id]);

            System.Windows.Controls.Grid list_grid = new System.Windows.Controls.Grid();
            list_grid.Width = 340;
            list_grid.Height = 45;
            list_grid.Margin = new Thickness(0, 3, 0, 3);

            // The new row's handlers capture room_svr and id again, since the old row and its
            // handlers are discarded.
            list_grid.MouseLeftButtonUp += ((object a, MouseButtonEventArgs d) =>
            {
                System.Windows.Controls.Grid grid = (System.Windows.Controls.Grid)a;
                Dictionary<string, System.Windows.Media.Animation.Storyboard> storyboard_dict = new Dictionary<string, System.Windows.Media.Animation.Storyboard>();
                storyboard_dict["Storyboard_show_group_page"] = this.FindResource("Storyboard_show_group_page") as System.Windows.Media.Animation.Storyboard;
                storyboard_dict["Storyboard_chat_msg_at_right"] = this.FindResource("Storyboard_chat_msg_at_right") as System.Windows.Media.Animation.Storyboard;
                storyboard_dict["Storyboard_show_group_price"] = this.FindResource("Storyboard_show_group_price") as System.Windows.Media.Animation.Storyboard;

                chatroom_to(room_svr, id);
            });

            System.Windows.Controls.ContextMenu mouse_right_fm = new System.Windows.Controls.ContextMenu();
            System.Windows.Controls.MenuItem delete_gp = new System.Windows.Controls.MenuItem();
            delete_gp.Header = this.FindResource("main-exitgroup") as string;
            delete_gp.Click += ((object a, System.Windows.RoutedEventArgs b) =>
            {
                MessageBoxResult err_box = MessageBox.Show(this.FindResource("main-exitgroup-quest") as string, "", MessageBoxButton.OK);
                exit_group(room_svr, id);
            });

            System.Windows.Controls.MenuItem rename_gp = new System.Windows.Controls.MenuItem();
            rename_gp.Header = this.FindResource("main-renamegroup") as string;
            rename_gp.Click += ((object a, System.Windows.RoutedEventArgs b) =>
            {
                rename_group(room_svr, id);
            });
            mouse_right_fm.Items.Add(rename_gp);
            mouse_right_fm.Items.Add(delete_gp);
            list_grid.ContextMenu = mouse_right_fm;

            System.Windows.Controls.Label group_name = new System.Windows.Controls.Label();
            String new_room_name = chatroom_who_data.room_name;
            group_name.Content = new_room_name;
            group_name.FontSize = 14;
            group_name.FontWeight = FontWeights.Bold;
            group_name.Margin = new Thickness(75, 0, 0, 0);
            list_grid.Children.Add(group_name);

            System.Windows.Controls.Image House_Image = new System.Windows.Controls.Image();
            House_Image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            House_Image.VerticalAlignment = VerticalAlignment.Center;
            House_Image.Width = 40;
            House_Image.Height = 40;

            string chatroom_pic = chatroom_who_data.room_pic;
            if (chatroom_pic != "")
            {
                System.Drawing.Bitmap basebmp = solvirio_net.BitmapFromBase64(chatroom_pic);
                System.IntPtr basebitMapIntPtr = basebmp.GetHbitmap();

                System.Windows.Media.Imaging.BitmapSource baseBitmapSource;

                baseBitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        basebitMapIntPtr, System.IntPtr.Zero, System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(basebmp.Width, basebmp.Height));
                DeleteObject(basebitMapIntPtr);
                basebmp.Dispose();

                House_Image.Source = baseBitmapSource;
            }
            else
            {
                var cc = "pack://application:,,,/LandeVik;component/Images/g_photo_40X40.png";
                var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(cc));
                House_Image.Source = bitmap;
            }

            System.Windows.Controls.Border image_border = new System.Windows.Controls.Border();
            image_border.BorderThickness = new Thickness(1, 1, 1, 1);
            image_border.BorderBrush = System.Windows.Media.Brushes.Black;
            image_border.Margin = new Thickness(5, 0, 0, 0);
            image_border.Child = House_Image;
            image_border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            image_border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            list_grid.Children.Add(image_border);

            System.Windows.Controls.Label stat_id = new System.Windows.Controls.Label();
            stat_id.Content = id;
            stat_id.Visibility = Visibility.Hidden;
            list_grid.Children.Add(stat_id);

            group_list.Items.Insert(group_table[id], list_grid);
        }

        /// <summary>
        /// Stores the room before showing the rename dialog; the row is rebuilt with the new name
        /// if rename_group_check is true after the dialog closes.
        /// </summary>
        public void rename_group(string room_svr, string room_id)
        {
            // The room is stored in rename_group_id and rename_group_svr before the dialog opens,
            // and ShowDialog blocks until it closes.
            rename_group_id = room_id;
            rename_group_svr = room_svr;
            renamegroup win = new renamegroup() { Title = this.FindResource("main-renamegroup") as string };
            win.ShowDialog();
            // The row is rebuilt from a fresh server lookup, so it shows whatever name the server
            // now reports.
            if (rename_group_check) set_zero_group(room_svr, room_id);
            // The flag is reset after each dialog, so a later cancelled rename does not rebuild
            // the row from a leftover true.
            rename_group_check = false;
        }
    }
}
