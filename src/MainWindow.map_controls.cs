/*
 * Handles the main window's clicks and wheel events for member search, the delete and block
 * dialogs, two map views and a paged strip of contacts shown over the big map. A search sends
 * textBox8's text to solvirio_net and lays each result out as a picture tile with a label and a
 * context menu in scrollViewer2. The small map (MainMap2) redraws one circle marker after each
 * zoom, sized by get_rx from a radius picked by which image image20 shows. The big map (MainMap)
 * saves its centre and zoom through sql_obj.set_last_loc after zoom and fit clicks. The arrow
 * handlers share map_page and table_pic to show a six-entry window into map_pop that moves two
 * entries per click.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Resources;
using System.Net;

using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Flashes the pressed button image for 200 ms on the calling thread, then starts th1. th1
        /// at once hands the whole search back to the window's dispatcher with Invoke, so the
        /// network calls and the building of the tiles run on the UI thread. Any exception in the
        /// search or the layout is caught and ignored, and scrollViewer2 keeps its old content.
        /// </summary>
        void image23_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The thread is created here but is started only at the end of this handler, after
            // both image swaps and sleeps.
            Thread th1 = new Thread(() =>
            {
                // Invoke blocks th1 until the delegate has finished on the dispatcher thread. A
                // return inside the delegate ends the delegate, not the click handler.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(delegate()
                {
                    try
                    {
                        // With an empty search box no request is made. The button image is reset
                        // and the "main-pky" resource string is shown instead.
                        if (textBox8.Text == "")
                        {
                            // This sleep runs inside the dispatched delegate, so it blocks the UI
                            // thread for 100 ms.
                            Thread.Sleep(100);
                            image23.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
                            MessageBoxResult result = System.Windows.MessageBox.Show(this.FindResource("main-pky") as string);
                            return;
                        }
                        // These are the layout cursors. Pictures start at (20,10) and labels at
                        // (20,70), so each label sits 60 px below its picture. Each new row is 100
                        // px lower.
                        int pic_x = 20, pic_y = 10, label_x = 20, label_y = 70;
                        Grid gd = new Grid();

                        // Each array element is turned back into a JObject. If "user_id" or
                        // "fullname" is missing, TryGetValue leaves jValue null and ToString
                        // throws. The outer catch then drops the whole result list, not just that
                        // entry.
                        JArray jsonVal = MainWindow.solvirio_net.get_search(textBox8.Text);
                        for (int i = 0; i < jsonVal.Count; i++)
                        {
                            JObject jobject = JObject.Parse(jsonVal[i].ToString());
                            JToken jValue;

                            string fullname;
                            jobject.TryGetValue("user_id", out jValue);
                            string user_id_s = jValue.ToString();
                            jobject.TryGetValue("fullname", out jValue);
                            fullname = jValue.ToString();

                            // grd holds one result's picture border, label and context menu. Every
                            // grd goes into the same cell of gd, so tiles are placed only by their
                            // margins.
                            Grid grd = new Grid();

                            // An empty string from get_search_picture means the user has no
                            // picture, and the else branch shows the bundled placeholder instead.
                            string picture_s = MainWindow.solvirio_net.get_search_picture(user_id_s);
                            if (picture_s != "")
                            {
                                Image user_pic = new Image();
                                // The source keeps the decoded pixel size and is then
                                // stretched to 64x64.
                                System.Drawing.Bitmap bmp = MainWindow.solvirio_net.BitmapFromBase64(picture_s);
                                // GetHbitmap creates a GDI handle that the WPF BitmapSource is
                                // built from. DeleteObject must come after
                                // CreateBitmapSourceFromHBitmap, and freeing the handle here keeps
                                // one GDI handle from staying allocated per result.
                                IntPtr hBitmap1 = bmp.GetHbitmap();
                                BitmapSource file = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap1, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                                DeleteObject(hBitmap1);
                                bmp.Dispose();
                                user_pic.Source = file;
                                user_pic.Width = 64;
                                user_pic.Height = 64;
                                user_pic.Stretch = Stretch.Fill;
                                user_pic.HorizontalAlignment = HorizontalAlignment.Left;
                                user_pic.VerticalAlignment = VerticalAlignment.Top;
                                // This runs on a later click, after the surrounding try has
                                // finished: a contact's chat opens, anyone else is offered as a
                                // contact.
                                user_pic.MouseLeftButtonUp += delegate
                                {
                                    // table is looked up by user id.
                                    if (table.ContainsKey(user_id_s)) talk_to(user_id_s);
                                    else add_user_function(user_id_s);
                                };

                                Border bd1 = new Border();
                                bd1.BorderThickness = new Thickness(1, 1, 1, 1);
                                bd1.BorderBrush = Brushes.Black;

                                bd1.Margin = new Thickness(pic_x, pic_y, 0, 0);
                                bd1.Child = user_pic;
                                bd1.VerticalAlignment = VerticalAlignment.Top;
                                bd1.HorizontalAlignment = HorizontalAlignment.Left;
                                grd.Children.Add(bd1);
                            }
                            else
                            {
                                // This branch mirrors the picture branch with the placeholder
                                // image: same size, border and click handler. Any change to one
                                // tile style needs the same change in the other.
                                Image user_pic = new Image();
                                BitmapImage bi = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                                user_pic.Source = bi;
                                user_pic.Width = 64;
                                user_pic.Height = 64;
                                user_pic.Stretch = Stretch.Fill;
                                user_pic.HorizontalAlignment = HorizontalAlignment.Left;
                                user_pic.VerticalAlignment = VerticalAlignment.Top;
                                user_pic.MouseLeftButtonUp += delegate
                                {
                                    if (table.ContainsKey(user_id_s)) talk_to(user_id_s);
                                    else add_user_function(user_id_s);
                                };

                                Border bd1 = new Border();
                                bd1.BorderThickness = new Thickness(1, 1, 1, 1);
                                bd1.BorderBrush = Brushes.Black;
                                bd1.Margin = new Thickness(pic_x, pic_y, 0, 0);
                                bd1.Child = user_pic;
                                bd1.VerticalAlignment = VerticalAlignment.Top;
                                bd1.HorizontalAlignment = HorizontalAlignment.Left;
                                grd.Children.Add(bd1);
                            }

                            // Pictures step 85 px per column and wrap after every fifth result.
                            // For i = 0..4, pic_x is 20, 105, 190, 275 and 360. After i = 4, (i+1)
                            // % 5 == 0, so the next tile starts at x 20 and y 110.
                            pic_x = pic_x + 85;
                            if ((i + 1) % 5 == 0)
                            {
                                pic_y = pic_y + 100;
                                pic_x = 20;
                            }

                            // The label shows the user id string. It keeps its own cursor, which
                            // steps 84 px per column instead of 85, so by the fifth column the
                            // label sits 4 px further left relative to its picture.
                            Label user_name = new Label();
                            user_name.Content = user_id_s;
                            user_name.FontSize = 12;
                            user_name.Margin = new Thickness(label_x, label_y, 0, 0);


                            label_x = label_x + 84;
                            if ((i + 1) % 5 == 0)
                            {
                                label_y = label_y + 100;
                                label_x = 20;
                            }

                            // The context menu is attached to the whole tile and always offers
                            // "main-adduser", whether or not the user is already in table.
                            ContextMenu cmu = new ContextMenu();
                            grd.ContextMenu = cmu;
                            MenuItem mi1 = new MenuItem();
                            mi1.Header = this.FindResource("main-adduser") as string;
                            mi1.Click += delegate
                            {
                                add_user_function(user_id_s);
                            };
                            cmu.Items.Add(mi1);

                            grd.Children.Add(user_name);
                            gd.Children.Add(grd);
                        }
                        // The grid replaces the viewer's content only after every result has been
                        // built. An exception midway leaves the previous results on screen.
                        scrollViewer2.Content = gd;
                    }
                    catch 
                    {
                    }
                }));
            });

            // Refresh and the 200 ms sleeps block the UI thread so the pressed image is shown
            // before the normal one comes back. Together they delay the search by 400 ms.
            image23.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/bnt_search_click.png"));
            image23.Refresh();
            Thread.Sleep(200);
            image23.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
            image23.Refresh();
            Thread.Sleep(200);

            th1.Start();
        }

        void image23_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// ShowDialog blocks until the deluser window closes. del_user_check and del_user are only
        /// read after that, and the flag is cleared afterwards so the next opening starts from
        /// false.
        /// </summary>
        void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            deluser u1 = new deluser();
            u1.Title = this.FindResource("deluser-title") as string;
            u1.ShowDialog();
            if (del_user_check == true)
                del_user_tree_list(del_user);
            del_user_check = false;
        }
        /// <summary>
        /// Works the same way as the delete dialog, using close_user_check and close_user with
        /// close_user_tree_list.
        /// </summary>
        void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            blockuser u1 = new blockuser();
            u1.Title = this.FindResource("blockuser-title") as string;
            u1.ShowDialog();
            if (close_user_check == true)
                close_user_tree_list(close_user);
            close_user_check = false;
        }

        void tabItem7_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Clears talk_page when tabItem7 loses stylus capture.
        /// </summary>
        void tabItem7_LostStylusCapture(object sender, StylusEventArgs e)
        {
            talk_page = "";
        }


        void button3_Click(object sender, RoutedEventArgs e)
        {
        }
        #region map1_small
        /// <summary>
        /// Zooms the small map in one level, then redraws its circle. in_sert is 1500 for the map_b
        /// image, 1000 for map_m and 500 for any other image. get_rx(in_sert) gives the circle's
        /// radius at the new zoom.
        /// </summary>
        void map_add_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            map_add.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map2_click.png"));
            MainMap2.Zoom += 1;

            // The radius is chosen by comparing image20's source URI as a string, so the pack URIs
            // below must match the images' URIs exactly.
            int in_sert;
            if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
            {
                in_sert = 1500;
            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
            {
                in_sert = 1000;
            }
            else
            {
                in_sert = 500;
            }

            // The marker's anchor is the circle's top-left corner. On a 400x300 map where get_rx
            // returns 50, the point is (150,100) and the 100x100 shape spans 150–250 by 100–200,
            // centred at (200,150).
            GMapMarker circleMarker = new GMapMarker(MainMap2.FromLocalToLatLng((int)MainMap2.ActualWidth / 2 - get_rx(in_sert), (int)MainMap2.ActualHeight / 2 - get_rx(in_sert)));

            // Only when the map already has items is marker 0 replaced by a new marker that reuses
            // shape b. An empty map gets no circle, only the zoom change.
            if (MainMap2.HasItems)
            {
                MainMap2.Markers.RemoveAt(0);
                circleMarker.Shape = b;
                b.Width = get_rx(in_sert) * 2;
                b.Height = get_rx(in_sert) * 2;
                MainMap2.Markers.Add(circleMarker);
            }
        }

        void map_add_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            map_add.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map2.png"));
        }

        /// <summary>
        /// Same as the zoom-in handler but one level out. The circle is rebuilt the same way, so
        /// get_rx sees the lower zoom.
        /// </summary>
        void map_les_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            map_les.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map1_click.png"));
            MainMap2.Zoom -= 1;

            int in_sert;
            if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
            {
                in_sert = 1500;
            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
            {
                in_sert = 1000;
            }
            else
            {
                in_sert = 500;
            }

            GMapMarker circleMarker = new GMapMarker(MainMap2.FromLocalToLatLng((int)MainMap2.ActualWidth / 2 - get_rx(in_sert), (int)MainMap2.ActualHeight / 2 - get_rx(in_sert)));

            if (MainMap2.HasItems)
            {
                MainMap2.Markers.RemoveAt(0);
                circleMarker.Shape = b;
                b.Width = get_rx(in_sert) * 2;
                b.Height = get_rx(in_sert) * 2;
                MainMap2.Markers.Add(circleMarker);
            }
        }

        void map_les_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            map_les.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map1.png"));
        }

        /// <summary>
        /// Changes no zoom level itself. It only rebuilds the circle using get_rx's value at the
        /// time the handler runs, with the same radius choice and centring as the zoom buttons.
        /// </summary>
        void MainMap2_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int in_sert;
            if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
            {
                in_sert = 1500;
            }
            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
            {
                in_sert = 1000;
            }
            else
            {
                in_sert = 500;
            }

            GMapMarker circleMarker = new GMapMarker(MainMap2.FromLocalToLatLng((int)MainMap2.ActualWidth / 2 - get_rx(in_sert), (int)MainMap2.ActualHeight / 2 - get_rx(in_sert)));

            if (MainMap2.HasItems)
            {
                MainMap2.Markers.RemoveAt(0);
                circleMarker.Shape = b;
                b.Width = get_rx(in_sert) * 2;
                b.Height = get_rx(in_sert) * 2;
                MainMap2.Markers.Add(circleMarker);
            }
        }
        #endregion


        void Right_next_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        #region map_big
        /// <summary>
        /// After zooming in, the big map's centre and zoom are saved for login_id. Convert.ToInt16
        /// rounds the double zoom to the nearest whole number, with ties going to the even number.
        /// </summary>
        void M_add_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            M_add.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map2_click.png"));
            MainMap.Zoom += 1;
            sql_obj.set_last_loc(login_id, MainMap.Position.Lat.ToString(), MainMap.Position.Lng.ToString(), Convert.ToInt16(MainMap.Zoom));
        }

        void M_add_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            M_add.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map2.png"));
        }

        /// <summary>
        /// Same as the zoom-in handler but one level out. The saved zoom is the value after the
        /// decrement.
        /// </summary>
        void M_les_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            M_les.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map1_click.png"));
            MainMap.Zoom -= 1;
            sql_obj.set_last_loc(login_id, MainMap.Position.Lat.ToString(), MainMap.Position.Lng.ToString(), Convert.ToInt16(MainMap.Zoom));
        }

        void M_les_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            M_les.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map1.png"));
        }

        /// <summary>
        /// GetRectOfAllMarkers returns null when there are no markers. In that case the view is
        /// left as it is but is still saved. Otherwise the map fits all markers and then steps out
        /// one level, so edge markers sit inside the view.
        /// </summary>
        void M_fit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            M_fit.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map3_click.png"));
            RectLatLng? rect = MainMap.GetRectOfAllMarkers(null);
            if (rect.HasValue == true)
            {
                MainMap.SetZoomToFitRect(rect.Value);
                MainMap.Zoom -= 1;
            }

            sql_obj.set_last_loc(login_id, MainMap.Position.Lat.ToString(), MainMap.Position.Lng.ToString(), Convert.ToInt16(MainMap.Zoom));
        }

        void M_fit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            M_fit.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/map3.png"));
        }
        #endregion


        /// <summary>
        /// Only swaps in the pressed arrow image. The page change happens on button up.
        /// </summary>
        void Right_next_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Right_next.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/next3.png"));
        }

        /// <summary>
        /// Moves the contact window two entries forward. Entries map_page*2 through map_page*2+5
        /// are shown in map_pop, up to six at a time, in columns 2 onward.
        /// </summary>
        void Right_next_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            Right_next.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/next1.png"));

            // page_count is table_pic.Count / 2 rounded up; 10 entries give 5 and 11 give 6.
            int page_count = table_pic.Count / 2;
            if (page_count * 2 < table_pic.Count)
                page_count++;

            // Advances only while another page exists. With 11 entries page_count is 6. From
            // map_page 0 a click sets map_page 1 and shows entries 2 to 7. At map_page 3 the
            // window is 6 to 11, and 6 + 2*3 = 12 >= 11, so the end branch runs.
            if (map_page + 1 < page_count)
            {
                map_page++;
                int last_index = (map_page * 2) + 5;
                int first_index = map_page * 2;
                if (map_page + 1 > 1)
                    Left_next.Visibility = Visibility.Visible;
                // At the end of the list the right arrow is hidden and last_index is set to
                // table.Count minus one.
                if (6 + 2 * map_page >= table_pic.Count)
                {
                    Right_next.Visibility = Visibility.Hidden;
                    last_index = table.Count;
                    last_index--;
                }
                // map_pop's first four children stay. Everything after them, the tiles from the
                // last page, is removed before the new page is built.
                map_pop.Children.RemoveRange(4, map_pop.Children.Count - 4);
                int d1 = 0;
                for (int i = first_index; i <= last_index; i++)
                {
                    Label lab1 = new Label();
                    lab1.Content = table_pic.ElementAt(i).Key;
                    lab1.FontSize = 10;
                    lab1.Height = 25;
                    lab1.VerticalAlignment = VerticalAlignment.Center;
                    lab1.HorizontalAlignment = HorizontalAlignment.Center;
                    lab1.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                    Grid.SetColumn(lab1, d1 + 2);
                    Grid.SetRow(lab1, 1);
                    map_pop.Children.Add(lab1);

                    // The dictionary value is a base64 picture, or an empty string for none.
                    string pic_str = table_pic.ElementAt(i).Value;
                    if (pic_str != "")
                    {
                        Image slt1 = new Image();
                        System.Drawing.Bitmap bmp = solvirio_net.BitmapFromBase64(pic_str);
                        IntPtr hBitmap1 = bmp.GetHbitmap();
                        BitmapSource file = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap1, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                        DeleteObject(hBitmap1);
                        bmp.Dispose();

                        slt1.HorizontalAlignment = HorizontalAlignment.Center;
                        slt1.VerticalAlignment = VerticalAlignment.Center;
                        slt1.Width = 40;
                        slt1.Height = 40;
                        slt1.Source = file;
                        // An empty lat means the contact has no saved location. Such tiles get the
                        // "main-noloc" tooltip and no click handler.
                        if (sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat != "")
                        {
                            slt1.ToolTip = this.FindResource("main-showlastloc") as string;
                            // The coordinates are parsed with the current culture and captured
                            // when the page is built. A click centres MainMap on them at zoom 15,
                            // but a location saved after the page was built is only seen after the
                            // page is rebuilt.
                            double lat33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat);
                            double lon33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lon);

                            slt1.MouseLeftButtonUp += delegate
                            {
                                MainMap.Position = new PointLatLng(lat33, lon33);
                                MainMap.Zoom = 15;
                            };
                        }
                        else
                            slt1.ToolTip = this.FindResource("main-noloc") as string;
                        Grid.SetColumn(slt1, d1 + 2);
                        Grid.SetRow(slt1, 0);
                        map_pop.Children.Add(slt1);
                    }
                    else
                    {
                        // This placeholder branch repeats the location lookup and click behaviour
                        // of the picture branch.
                        Image slt1 = new Image();
                        BitmapImage img2 = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                        slt1.Source = img2;
                        slt1.VerticalAlignment = VerticalAlignment.Center;
                        slt1.HorizontalAlignment = HorizontalAlignment.Center;
                        slt1.Width = 40;
                        slt1.Height = 40;
                        if (sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat != "")
                        {
                            slt1.ToolTip = this.FindResource("main-showlastloc") as string;
                            double lat33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat);
                            double lon33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lon);

                            slt1.MouseLeftButtonUp += delegate
                            {
                                MainMap.Position = new PointLatLng(lat33, lon33);
                                MainMap.Zoom = 15;
                            };
                        }
                        else
                            slt1.ToolTip = this.FindResource("main-noloc") as string;
                        Grid.SetColumn(slt1, d1 + 2);
                        Grid.SetRow(slt1, 0);
                        map_pop.Children.Add(slt1);
                    }
                    d1++;
                }
            }
        }

        /// <summary>
        /// Only swaps in the pressed arrow image. The page change happens on button up.
        /// </summary>
        void Left_next_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Left_next.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/next4.png"));
        }

        /// <summary>
        /// Moves the window two entries back while map_page is above 0. From map_page 3 with 11
        /// entries, a click sets map_page 2 and shows entries 4 to 9.
        /// </summary>
        void Left_next_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Left_next.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/next2.png"));

            int page_count = table_pic.Count / 2;
            if (page_count * 2 < table_pic.Count)
                page_count++;

            if (map_page + 1 > 1)
            {
                map_page--;
                int last_index = (map_page * 2) + 5;
                int first_index = map_page * 2;
                // As on the right arrow, the end index stops at the last entry.
                if (last_index >= table_pic.Count)
                    last_index = table_pic.Count - 1;
                // On reaching page 0 the left arrow hides. The right arrow reappears whenever a
                // later page exists.
                if (map_page + 1 == 1)
                    Left_next.Visibility = Visibility.Hidden;
                if (map_page + 1 < page_count)
                    Right_next.Visibility = Visibility.Visible;
                // As with the right arrow, map_pop's first four children are kept and only the
                // contact tiles are rebuilt.
                map_pop.Children.RemoveRange(4, map_pop.Children.Count - 4);
                int d1 = 0;
                for (int i = first_index; i <= last_index; i++)
                {
                    Label lab1 = new Label();
                    lab1.Content = table_pic.ElementAt(i).Key;
                    lab1.FontSize = 10;
                    lab1.Height = 25;
                    lab1.VerticalAlignment = VerticalAlignment.Center;
                    lab1.HorizontalAlignment = HorizontalAlignment.Center;
                    lab1.HorizontalContentAlignment = HorizontalAlignment.Stretch;

                    Grid.SetColumn(lab1, d1 + 2);
                    Grid.SetRow(lab1, 1);
                    map_pop.Children.Add(lab1);

                    string pic_str = table_pic.ElementAt(i).Value;
                    if (pic_str != "")
                    {
                        Image slt1 = new Image();
                        System.Drawing.Bitmap bmp = solvirio_net.BitmapFromBase64(pic_str);
                        IntPtr hBitmap1 = bmp.GetHbitmap();
                        BitmapSource file = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap1, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                        DeleteObject(hBitmap1);
                        bmp.Dispose();

                        slt1.HorizontalAlignment = HorizontalAlignment.Center;
                        slt1.VerticalAlignment = VerticalAlignment.Center;
                        slt1.Width = 40;
                        slt1.Height = 40;
                        slt1.Source = file;
                        if (sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat != "")
                        {
                            slt1.ToolTip = this.FindResource("main-showlastloc") as string;
                            double lat33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat);
                            double lon33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lon);

                            slt1.MouseLeftButtonUp += delegate
                            {
                                MainMap.Position = new PointLatLng(lat33, lon33);
                                MainMap.Zoom = 15;
                            };
                        }
                        else
                            slt1.ToolTip = this.FindResource("main-noloc") as string;
                        Grid.SetColumn(slt1, d1 + 2);
                        Grid.SetRow(slt1, 0);
                        map_pop.Children.Add(slt1);
                    }
                    else
                    {
                        Image slt1 = new Image();
                        BitmapImage img2 = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                        slt1.Source = img2;
                        slt1.VerticalAlignment = VerticalAlignment.Center;
                        slt1.HorizontalAlignment = HorizontalAlignment.Center;
                        slt1.Width = 40;
                        slt1.Height = 40;
                        if (sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat != "")
                        {
                            slt1.ToolTip = this.FindResource("main-showlastloc") as string;
                            double lat33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat);
                            double lon33 = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lon);

                            slt1.MouseLeftButtonUp += delegate
                            {
                                MainMap.Position = new PointLatLng(lat33, lon33);
                                MainMap.Zoom = 15;
                            };
                        }
                        else
                            slt1.ToolTip = this.FindResource("main-noloc") as string;
                        Grid.SetColumn(slt1, d1 + 2);
                        Grid.SetRow(slt1, 0);
                        map_pop.Children.Add(slt1);
                    }
                    d1++;
                }
            }
        }

        /// <summary>
        /// Saves the big map's current centre and zoom for login_id when the right mouse button is
        /// released over it.
        /// </summary>
        void MainMap_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            sql_obj.set_last_loc(login_id, MainMap.Position.Lat.ToString(), MainMap.Position.Lng.ToString(), Convert.ToInt16(MainMap.Zoom));
        }

        /// <summary>
        /// Process.Start hands the address to the system's default handler, usually a web browser.
        /// </summary>
        void landevik_site(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://app-host.example");
        }

        /// <summary>
        /// Opens the version page in the same way.
        /// </summary>
        void up_data(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://app-host.example/pc_version.htm");
        }
    }
}
