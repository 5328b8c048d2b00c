/*
 * Handles the main window's map tools, emoticon insertion, location requests and user search. The
 * map part draws a circle marker centred on the map view. Its radius is one of 500, 1000 or 1500,
 * chosen by the current map_s, map_m or map_b icon on image20, and get_rx turns that value into
 * pixels for the current view. A static choose value is stored through set_choose and used up in
 * Window_Activated. After the clock dialog closes, set_geomsg and the geomsg_* fields are read.
 * chat_way and chat_id decide whether request_loc and image21 address one user or a room. Pressing
 * Return in textBox8 fills a grid of search results, and a click on a result leads to talk_to or
 * add_user_function.
 */
namespace LandeVik
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using GMap.NET.WindowsPresentation;
    using LIB_HTTP;
    using SQL_LIB;
    using System.Threading;
    using System.ComponentModel;
    using System.Windows.Interop;
    
    using GMap.NET;
    using GMap.NET.MapProviders;


    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Activated fires every time this window regains focus, so a choice stored through
        /// set_choose is inserted on the next return. The emoticon goes into the first paragraph,
        /// which is created if the document is empty; when the first block is no paragraph (a
        /// pasted list or table), it goes into a new paragraph added at the end.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // An empty choose means nothing is pending. It is cleared at the end, so each stored
            // choice is inserted exactly once.
            if (choose != "")
            {
                Paragraph p = new Paragraph();
                if (richTextBox2.Document.Blocks.FirstBlock == null)
                    richTextBox2.Document.Blocks.Add(new Paragraph());

                p = richTextBox2.Document.Blocks.FirstBlock as Paragraph ?? p;

                Image img = new Image();

                string p_bastr = System.AppDomain.CurrentDomain.BaseDirectory + "\\emo\\";
                string filename = choose;
                // The picture is loaded from the embedded resource emo_new/eicon_<choice>.png, so
                // choose must name an emoticon that has a matching resource.
                BitmapImage bmi = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/emo_new/eicon_" + filename + ".png"));
                img.Source = bmi;
                img.Height = 25;
                img.Width = 25;
                // The leading "n" gives an element name that starts with a letter even when the
                // choice is numeric, and it keeps the emoticon's identity on the inserted image.
                img.Name = "n" + filename.ToString();
                p.Inlines.Add(img);

                if (p.Parent == null) richTextBox2.Document.Blocks.Add(p);
                // After the insert, the caret moves to the end of the paragraph it is in, so
                // typing continues after the existing content.
                TextPointer tp =
                    richTextBox2.CaretPosition.Paragraph.ContentEnd;
                richTextBox2.CaretPosition = tp;
                
                choose = "";
                tmp_chat_string = "";
               
            }

        }

        /// <summary>
        /// Being static, this lets code without a reference to this window store a choice. It
        /// always returns 0, and the insertion only happens later, when Window_Activated runs.
        /// </summary>
        public static int set_choose(string s)
        {
            choose = s;


            return 0;


        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the main window also closes the window held in login_win.
            login_win.Close();
        }

        private void textBox7_GotFocus(object sender, RoutedEventArgs e)
        {
            // The field is cleared only while it still shows the localized "talk-searchloc"
            // placeholder, so a query the user typed survives when focus returns.
            if (textBox7.Text == FindResource("talk-searchloc") as string)
                textBox7.Text = "";
        }

        private void image18_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // GMap moves the view to the place that matches the typed keywords. The icon returns
            // to its normal look whatever the outcome.
            MainMap2.SetCurrentPositionByKeywords(textBox7.Text);
            image18.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_1.png"));

        }

        private void image18_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This shows the pressed look, which the button-up handler restores.
            image18.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_1_click.png"));
        }

        private void image20_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The icon file acts as the state. A click on map_s switches to map_b with radius 1500,
        /// map_b switches to map_m with 1000, and map_m switches to map_s with 500. Repeated clicks
        /// therefore cycle 1500, 1000, 500. Any other source leaves both the icon and the map
        /// unchanged.
        /// </summary>
        private void image20_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GMapMarker circleMarker;
            if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_s.png")
            {
                image20.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_b.png"));
                // The marker sits at the map centre moved up and left by the radius in pixels. The
                // shape, 2r wide and high, starts there and so is centred. Example: on an 800×600
                // map with r = 120, the marker is at (280,180) and the shape spans x 280–520 and y
                // 180–420 around the centre (400,300).
                circleMarker = new GMap.NET.WindowsPresentation.GMapMarker(this.MainMap2.FromLocalToLatLng((int)this.MainMap2.ActualWidth / 2 - get_rx(1500), (int)this.MainMap2.ActualHeight / 2 - get_rx(1500)));

                // The first marker is removed before the new one is added. This relies on the
                // circle being the first marker, so that the map holds one circle at a time.
                if (this.MainMap2.HasItems)
                    this.MainMap2.Markers.RemoveAt(0);

                // The same b is reassigned to each new marker and then resized, so only its size
                // changes between radii.
                circleMarker.Shape = b;
                b.Width = get_rx(1500) * 2;
                b.Height = get_rx(1500) * 2;

                this.MainMap2.Markers.Add(circleMarker);
            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
            {
                image20.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_s.png"));
                circleMarker = new GMap.NET.WindowsPresentation.GMapMarker(this.MainMap2.FromLocalToLatLng((int)this.MainMap2.ActualWidth / 2 - get_rx(500), (int)this.MainMap2.ActualHeight / 2 - get_rx(500)));

                if (this.MainMap2.HasItems)
                    this.MainMap2.Markers.RemoveAt(0);

                circleMarker.Shape = b;

                b.Width = get_rx(500) * 2;
                b.Height = get_rx(500) * 2;


                this.MainMap2.Markers.Add(circleMarker);
            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
            {
                image20.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_m.png"));
                circleMarker = new GMap.NET.WindowsPresentation.GMapMarker(this.MainMap2.FromLocalToLatLng((int)this.MainMap2.ActualWidth / 2 - get_rx(1000), (int)this.MainMap2.ActualHeight / 2 - get_rx(1000)));

                if (this.MainMap2.HasItems)
                    this.MainMap2.Markers.RemoveAt(0);

                circleMarker.Shape = b;

                b.Width = get_rx(1000) * 2;
                b.Height = get_rx(1000) * 2;



                this.MainMap2.Markers.Add(circleMarker);
            }

        }

        /// <summary>
        /// After a left click on the map, the circle is redrawn at the radius that belongs to the
        /// current icon, and the icon is left as it is. get_rx depends on the centre latitude and
        /// the zoom, so after panning the old pixel size would no longer match.
        /// </summary>
        private void MainMap2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            GMapMarker circleMarker;
            // The branches match the icon that image20 leaves behind: map_b means 1500, map_m
            // means 1000 and map_s means 500.
            if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
            {
                circleMarker = new GMap.NET.WindowsPresentation.GMapMarker(this.MainMap2.FromLocalToLatLng((int)this.MainMap2.ActualWidth / 2 - get_rx(1500), (int)this.MainMap2.ActualHeight / 2 - get_rx(1500)));

                if (this.MainMap2.HasItems)
                    this.MainMap2.Markers.RemoveAt(0);

                circleMarker.Shape = b;

                b.Width = get_rx(1500) * 2;
                b.Height = get_rx(1500) * 2;

                this.MainMap2.Markers.Add(circleMarker);
            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
            {
                circleMarker = new GMap.NET.WindowsPresentation.GMapMarker(this.MainMap2.FromLocalToLatLng((int)this.MainMap2.ActualWidth / 2 - get_rx(1000), (int)this.MainMap2.ActualHeight / 2 - get_rx(1000)));

                if (this.MainMap2.HasItems)
                    this.MainMap2.Markers.RemoveAt(0);

                circleMarker.Shape = b;

                b.Width = get_rx(1000) * 2;
                b.Height = get_rx(1000) * 2;


                this.MainMap2.Markers.Add(circleMarker);

            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_s.png")
            {
                circleMarker = new GMap.NET.WindowsPresentation.GMapMarker(this.MainMap2.FromLocalToLatLng((int)this.MainMap2.ActualWidth / 2 - get_rx(500), (int)this.MainMap2.ActualHeight / 2 - get_rx(500)));

                if (this.MainMap2.HasItems)
                    this.MainMap2.Markers.RemoveAt(0);

                circleMarker.Shape = b;

                b.Width = get_rx(500) * 2;
                b.Height = get_rx(500) * 2;

                this.MainMap2.Markers.Add(circleMarker);

            }
        }

        private void MainMap2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          
        }

        private void MainMap2_Drop(object sender, System.Windows.DragEventArgs e)
        {
           


        }

        /// <summary>
        /// Turns m into a horizontal pixel distance for the current view. m becomes a longitude
        /// offset east of the map centre, and the result is how many pixels that offset covers. The
        /// map handlers use it as the circle radius.
        /// </summary>
        public int get_rx(double m)
        {

            // The centre latitude and longitude come from converting the middle pixel of the map,
            // once for each component.
            double tmp1 = MainMap2.FromLocalToLatLng((int)(this.MainMap2.ActualWidth / 2), (int)(this.MainMap2.ActualHeight / 2)).Lat;
            double tmp2 = MainMap2.FromLocalToLatLng((int)(this.MainMap2.ActualWidth / 2), (int)(this.MainMap2.ActualHeight / 2)).Lng;

            // The casts truncate toward zero, so t1 and t3 are the whole degrees on either side of
            // the latitude. They index table_geo by absolute value, so the table needs entries at
            // |t1| and |t1| + 1.
            double t1 = (int)tmp1;
            double t2 = table_geo[(int)Math.Abs(t1)];
            double t3 = ((int)tmp1) + 1;
            double t4 = table_geo[(int)Math.Abs(t3)];

            // t3 − t1 is always 1, so this is plain linear interpolation: t5 = t2 + (t4 −
            // t2)·(tmp1 − t1). At latitude 37.4 it gives table_geo[37] + 0.4·(table_geo[38] −
            // table_geo[37]).
            double t5 = (1 / (t3 - t1)) * (t4 - t2) * (tmp1 - t1) + t2;

            // The longitude offset grows with m and shrinks as t5 grows. Doubling m doubles the
            // offset, and through it the returned pixel count.
            double tmp3 = (0.01 / t5) * m;
            double new_tmp2 = tmp2 + tmp3;

            GPoint x = MainMap2.FromLatLngToLocal(new PointLatLng(tmp1, new_tmp2));

            // The result is the x pixel of the shifted point minus the centre x. The same m
            // therefore returns more pixels at a higher zoom.
            int tmp = x.X - (int)(this.MainMap2.ActualWidth / 2);



            return tmp;


        }

        private void image22_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressed look, which the button-up handler restores.
            image22.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_1_click.png"));
        }

        private void image22_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            image22.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/msg_1.png"));

            // The emoticon panel opens without blocking, 650 right and 220 down from this window's
            // top-left. Show returns at once, so this handler never waits for a choice.
            emotion_2 panel2 = new emotion_2();
            panel2.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            panel2.Top = this.Top + 220;
            panel2.Left = this.Left + 650;
            panel2.Show();
        }

        private void image19_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void image19_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void image19_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            image19.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_2_click.png"));

        }

        private void image19_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            image19.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map_2.png"));

            // ShowDialog blocks until the clock window closes, so set_geomsg and the geomsg_*
            // fields are read only after the dialog has finished.
            clock panel = new clock();
            panel.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            panel.Top = this.Top + 320;
            panel.Left = this.Left + 560;
            panel.Title = FindResource("main-setmseffect") as string;
            panel.ShowDialog();

            // When the flag is set, the banner shows the start and end month-day hour:min between
            // localized texts. Resetting the flag means a later dialog close only rewrites the
            // text if the flag is set again.
            if (set_geomsg == true)
            {
                textBlock1.Visibility = Visibility.Visible;
                pop.Visibility = Visibility.Visible;
               
                textBlock1.Text = (this.FindResource("main-whenat") as string) + geomsg_time_start_month + "-" + geomsg_time_start_day + " " + geomsg_time_start_hour + ":" + geomsg_time_start_min + (this.FindResource("main-totime")) + geomsg_time_end_month + "-" + geomsg_time_end_day + " " + geomsg_time_end_hour + ":" + geomsg_time_end_min + (this.FindResource("main-timetogetms"));
          
                set_geomsg = false;
            
           }

        }


        /// <summary>
        /// Sends a location request for the open conversation, records it and shows it as a new row
        /// in grid_tmp. With chat_way "chat" it goes to user chat_id; with "chatroom" it goes to
        /// room chat_id on chat_server. The returned status serves both as the stored value and as
        /// a Unix time in seconds for the displayed clock.
        /// </summary>
        private void request_loc()
        {
            string status = "";
            string text = "";
            if (chat_way == "chat")
            {
                text = (this.FindResource("main-to") as string) + chat_id + (this.FindResource("main-askloc-chat"));
                status = solvirio_net.request_loc(chat_id);

            }

            if (chat_way == "chatroom")
            {
                text = (this.FindResource("main-to") as string) + label15.Content + (this.FindResource("main-askloc-group"));
                status = solvirio_net.request_loc_group(chat_server, chat_id);
            }

            // The request is saved as message type "findloc", in the group or one-to-one store
            // that matches chat_way, before the row is drawn.
            if (chat_way == "chatroom")
                sql_obj.add_new_msg_group(login_id, chat_id, chat_id, login_id, "", "", "", "findloc", status);
            else if (chat_way == "chat")
                sql_obj.add_new_msg(login_id, chat_id, login_id, "", "", "", "findloc", status);

            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = GridLength.Auto;

            // Each request appends one Auto-height row. The three cells all use the last row
            // index, so the request lands below the earlier rows, with name, text and time in
            // columns 0, 1 and 2.
            this.grid_tmp.RowDefinitions.Add(rowDef);

            // The DateTime has Unspecified kind, and ToLocalTime treats that as UTC. A status of
            // "3600" is therefore 01:00 UTC, shown converted to local time.
            DateTime converted = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(double.Parse(status));
            converted = converted.ToLocalTime();
            string time_out = string.Format("{0:00}", converted.Hour) + " : " + string.Format("{0:00}", converted.Minute);

            // Hours 12–23 get the pm prefix and hours 0–11 the am prefix. The number stays on the
            // 24-hour clock, so 15:07 appears as the pm text followed by "15 : 07".
            if ((System.Convert.ToInt16((converted.Hour)) > 11))
            {
                time_out = (this.FindResource("main-pm") as string) + time_out;
            }
            else time_out = (this.FindResource("main-am") as string) + time_out;




            Label time = new Label();
            time.Content = time_out;
            BrushConverter bc = new BrushConverter();
            time.Foreground = (Brush)bc.ConvertFrom("#FFA0A0A0");

            Label name = new Label();

            string tmp = "";


            // A nickname longer than 8 characters is cut to its first 5 plus "...", so a
            // 10-character name shows 5 characters and the dots. Names of 8 or fewer characters
            // are shown whole.
            if (id_info["nickname"].Length > 8)
                tmp = id_info["nickname"].Substring(0, 5) + "...";
            else
                tmp = id_info["nickname"];




            name.Content = tmp;
            name.FontSize = 14;
            name.Foreground = (Brush)bc.ConvertFrom("#FF959595");


            // ParseChat builds the message block, and the box is borderless and read-only so it
            // reads as display text.
            RichTextBox tmp_richtext = new RichTextBox();
            tmp_richtext.Document.Blocks.Clear();
            tmp_richtext.Document.Blocks.Add(ParseChat(text));
            tmp_richtext.BorderThickness = new Thickness(0, 0, 0, 0);
            tmp_richtext.IsReadOnly = true;
            tmp_richtext.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            tmp_richtext.Margin = new Thickness(0, 5, 0, 0);


            Grid.SetRow(name, this.grid_tmp.RowDefinitions.Count() - 1);
            Grid.SetColumn(name, 0);

            Grid.SetRow(tmp_richtext, this.grid_tmp.RowDefinitions.Count() - 1);
            Grid.SetColumn(tmp_richtext, 1);

            Grid.SetRow(time, this.grid_tmp.RowDefinitions.Count() - 1);
            Grid.SetColumn(time, 2);

            this.grid_tmp.Children.Add(name);
            this.grid_tmp.Children.Add(tmp_richtext);
            this.grid_tmp.Children.Add(time);

        }
       
        /// <summary>
        /// Leaves the map tools and restores the chat layout. If the chat tab was not selected, it
        /// is selected and the current conversation is reopened through chatroom_to or talk_to,
        /// depending on chat_way.
        /// </summary>
        private void image21_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            Color c1 = (Color)ColorConverter.ConvertFromString("#FF9CE2F3");
            Color c2 = (Color)ColorConverter.ConvertFromString("#FF2BCEF7");

            // The start point (0.5,1) is the bottom edge, so the first colour sits at the bottom
            // and fades to the second at the top.
            LinearGradientBrush brush_1 = new LinearGradientBrush(c2, c1, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
            s1.Background = brush_1;


            Color c3 = (Color)ColorConverter.ConvertFromString("#FFB9BCBD");
            Color c4 = (Color)ColorConverter.ConvertFromString("#FF747676");

            LinearGradientBrush brush_2 = new LinearGradientBrush(c4, c3, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
            s2.Background = brush_2;


            if (tabItem7.IsSelected == false)
            {
               

                tabItem7.IsSelected = true;

                if (chat_way == "chatroom")
                    chatroom_to(chat_server, chat_id);
                if (chat_way == "chat")
                    talk_to(chat_id);

            }

            // Both layouts keep the tab control's bottom edge in the same place: 138 + 222 = 360
            // and 37 + 323 = 360. The other heights change by the same 101. Which layout applies
            // depends on whether image2 is visible.
            if (image2.IsVisible)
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

            // Hides the map controls, including image21 itself, and shows the chat toolbar again.
            image18.Visibility = Visibility.Hidden;
            image19.Visibility = Visibility.Hidden;
            image20.Visibility = Visibility.Hidden;
            textBox7.Visibility = Visibility.Hidden;
            rectangle10.Visibility = Visibility.Hidden;
            image21.Visibility = Visibility.Hidden;


            image16.Visibility = Visibility.Visible;
            image15.Visibility = Visibility.Visible;
            image14.Visibility = Visibility.Visible;
            image13.Visibility = Visibility.Visible;
            rectangle9.Visibility = Visibility.Visible;
        }

        private void textBox8_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Only Return starts a search; every other key is left to the text box.
            if (e.Key == Key.Return)
            {
                Thread thread;
                // The thread's body goes straight into Dispatcher.Invoke. The search, the picture
                // fetches and all UI building therefore run on the UI thread, once this key
                // handler has returned.
                thread = new Thread(() =>
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        // An empty query shows a localized prompt instead of searching. The Sleep
                        // here pauses the UI thread.
                        if (textBox8.Text == "")
                        {
                            Thread.Sleep(100);
                            image23.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
                            MessageBoxResult result = MessageBox.Show(FindResource("main-pky") as string);
                        }
                        else
                        {
                            // Pictures start at (20,10) and labels at (20,70). Each result moves
                            // pictures 85 px and labels 84 px to the right, and after every fifth
                            // result both move 100 px down and back to x = 20. Example: result i =
                            // 4 has its picture at (360,10) and label at (356,70), and i = 5 has
                            // its picture at (20,110) and label at (20,170).
                            int x = 20, y = 10, x_1 = 20, y_1 = 70;

                            Grid results_grid = new Grid();
                            JArray results = solvirio_net.get_search(textBox8.Text);
                            for (int i = 0; i < results.Count; i++)
                            {
                                string user_id_s;
                                string fullname;

                                // Each array item is parsed again as an object and must carry
                                // "user_id", which becomes the picture's name, label text and menu
                                // target.
                                JObject result_obj = Newtonsoft.Json.Linq.JObject.Parse(results[i].ToString());
                                JToken token;
                                result_obj.TryGetValue("user_id", out token);
                                user_id_s = token.ToString();

                                result_obj.TryGetValue("fullname", out token);
                                fullname = token.ToString();

                                Grid grid = new Grid();
                                // An empty reply means the user has no picture, and the bundled
                                // placeholder is used instead.
                                string picData = solvirio_net.get_search_picture(user_id_s);

                                if (picData != "")
                                {
                                    Image test = new Image();
                                    System.Drawing.Bitmap picBitmap = solvirio_net.BitmapFromBase64(picData);
                                    // GetHbitmap creates a GDI bitmap that the converted
                                    // BitmapSource does not own. It is deleted right after
                                    // conversion, and the System.Drawing bitmap is disposed, so
                                    // each result releases both.
                                    IntPtr myIntPtr = picBitmap.GetHbitmap();
                                    BitmapSource ImageData = Imaging.CreateBitmapSourceFromHBitmap(myIntPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(picBitmap.Width, picBitmap.Height));
                                    DeleteObject(myIntPtr);
                                    picBitmap.Dispose();
                                    test.Source = ImageData;
                                    test.MouseLeftButtonUp += image_MouseLeftButtonUp;
                                    test.Width = 64;
                                    test.Height = 64;
                                    test.Stretch = System.Windows.Media.Stretch.Fill;
                                    test.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                    test.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                    // The picture's Name carries the user id, which
                                    // image_MouseLeftButtonUp reads back to choose talk_to or
                                    // add_user_function.
                                    test.Name = "" + user_id_s;
                                    Border square = new Border();
                                    square.BorderThickness = new Thickness(1);
                                    square.BorderBrush = System.Windows.Media.Brushes.Black;
                                    square.Margin = new Thickness(x, y, 0, 0);
                                    square.Child = test;
                                    square.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                    square.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;


                                    grid.Children.Add(square);
                                }
                                else
                                {
                                    Image test = new Image();
                                    BitmapImage ImageData = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                                    test.Source = ImageData;

                                    test.MouseLeftButtonUp += image_MouseLeftButtonUp;
                                    test.Width = 64;
                                    test.Height = 64;
                                    test.Stretch = System.Windows.Media.Stretch.Fill;
                                    test.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                    test.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                    test.Name = "" + user_id_s;
                                    Border square = new Border();
                                    square.BorderThickness = new Thickness(1);
                                    square.BorderBrush = System.Windows.Media.Brushes.Black;
                                    square.Margin = new Thickness(x, y, 0, 0);
                                    square.Child = test;
                                    square.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                    square.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;


                                    grid.Children.Add(square);
                                }

                                x += 85;

                                if ((i + 1) % 5 == 0)
                                {
                                    y += 100;
                                    x = 20;
                                }

                                Label id_label = new Label();
                                id_label.Content = (user_id_s);
                                id_label.FontSize = 12;

                                id_label.Margin = new Thickness(x_1, y_1, 0, 0);

                                x_1 += 84;

                                if ((i + 1) % 5 == 0)
                                {
                                    y_1 += 100;
                                    x_1 = 20;
                                }


                                // Each result's menu lambda captures its own id, so "add user"
                                // targets the result that was right-clicked.
                                string tmp_s = user_id_s;
                                ContextMenu ctxm = new ContextMenu();
                                grid.ContextMenu = ctxm;
                                MenuItem mi = new MenuItem();
                                mi.Header = FindResource("main-adduser") as string;
                                mi.Click += (o, evArgs) =>
                                {
                                    // add_user_function reports a contact already in table.
                                    add_user_function(tmp_s);
                                };
                                ctxm.Items.Add(mi);

                                grid.Children.Add(id_label);

                                // Every result is its own Grid in the single cell of results_grid,
                                // and only the margins set above keep them apart.
                                results_grid.Children.Add(grid);
                            }


                            // The new grid replaces whatever the previous search showed.
                            scrollViewer2.Content = results_grid;
                        }

                    }));
                });
                
                // The button flashes pressed for 200 ms and normal for 200 ms, blocking the UI
                // thread. The search thread starts only after both pauses.
                image23.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/bnt_search_click.png"));
                this.image23.Refresh();
                Thread.Sleep(200);
                image23.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
                this.image23.Refresh();
                Thread.Sleep(200);
                thread.Start();

            }
        }

        private void image23_click()
        {
           
        }

        /// <summary>
        /// A click on a search result picture, whose Name holds the user id: a contact's chat
        /// opens, anyone else is offered as a contact.
        /// </summary>
        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string id = ((Image)sender).Name;
            if (table.ContainsKey(id)) talk_to(id);
            else add_user_function(id);
        }
    }
}
