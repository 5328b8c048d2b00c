/*
 * Rebuilds the map view for the logged-in account from table_pic, whose entries pair a key with a
 * base64 picture string, and recentres the map on request. init_map fills up to six popup-bar
 * slots from the first six entries, then places a framed picture marker for every entry whose
 * stored map record has a latitude. Bar pictures come from the stored record's pic_str, while
 * marker pictures come from the entry's own value. Both fall back to a bundled default image when
 * their string is empty. table_pic, sql_obj and login_id must be set before init_map runs;
 * chat_map only moves and zooms MainMap.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace LandeVik
{
    /// <summary>
    /// main_map.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 初始化地圖
        /// </summary>
        private void init_map()
        {
            // A new login starts on the first page with none of the previous account's slots or markers.
            map_pop.Children.RemoveRange(4, map_pop.Children.Count - 4);
            // The RemoveRange above keeps the first four children of map_pop, so at least four
            // must be there. Markers are cleared too, because the loop further down adds one per
            // located entry and would otherwise stack them on each call.
            MainMap.Markers.Clear();
            // Paging resets: the bar shows entries 0 to 5, so the left arrow is hidden and the
            // right arrow starts visible until the count check after the loop.
            map_page = 0;
            Left_next.Visibility = Visibility.Hidden;
            Right_next.Visibility = Visibility.Visible;
            // Six slots, i = 0 to 5, go into grid columns 2 to 7, with the picture in row 0 and
            // the key label in row 1. With three entries only columns 2, 3 and 4 are filled and
            // later iterations add nothing.
            for (int i = 0; i <= 5; i++)
            {
                Label tmp_key = new Label();
                // Count >= i + 1 means entry i exists; ElementAt(i) follows table_pic's
                // enumeration order, the same order the marker loop walks.
                if (table_pic.Count >= i + 1)
                {
                    tmp_key.Content = table_pic.ElementAt(i).Key;
                    tmp_key.FontSize = 10;
                    tmp_key.Height = 25;
                    tmp_key.VerticalAlignment = VerticalAlignment.Center;
                    tmp_key.HorizontalAlignment = HorizontalAlignment.Center;
                    tmp_key.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    Grid.SetColumn(tmp_key, i + 2);
                    Grid.SetRow(tmp_key, 1);
                    map_pop.Children.Add(tmp_key);

                    
                    // The bar picture is read from the stored map record for this key, not from
                    // the table_pic value; an empty pic_str selects the default image in the else
                    // branch.
                    string map_tmp = sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).pic_str;
                    if (map_tmp != "")
                    {
                        Image popup_head = new Image();
                        // Converts the base64 picture to a WPF BitmapSource through a GDI handle.
                        // GetHbitmap creates the handle, CreateBitmapSourceFromHBitmap builds the
                        // source at the bitmap's own width and height, and then the handle is
                        // released with DeleteObject and the Bitmap is disposed.
                        System.Drawing.Bitmap tmp_bp = solvirio_net.BitmapFromBase64(map_tmp);
                        IntPtr hbitm = tmp_bp.GetHbitmap();
                        System.Windows.Media.Imaging.BitmapSource bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hbitm, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(tmp_bp.Width, tmp_bp.Height));
                        DeleteObject(hbitm);
                        tmp_bp.Dispose();

                        popup_head.HorizontalAlignment = HorizontalAlignment.Center;
                        popup_head.VerticalAlignment = VerticalAlignment.Center;

                        // An empty lat means no stored location, so the picture gets the
                        // no-location tooltip and no click handler. Otherwise lat and lon are
                        // parsed once here with the current culture, so the handler captures fixed
                        // numbers.
                        if (sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat != "")
                        {
                            popup_head.ToolTip = FindResource("main-showlastloc") as String;
                            double lat_m = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat);
                            double lon_m = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lon);
                            // A click centres MainMap on the stored point and sets the zoom range
                            // 1 to 16 before applying zoom 16, the top of that range.
                            popup_head.MouseLeftButtonUp += delegate
                            {
                                this.MainMap.Position = new PointLatLng(lat_m, lon_m);
                                MainMap.MinZoom = 1;
                                MainMap.MaxZoom = 16;
                                MainMap.Zoom = 16;
                            };
                        }
                        else
                        {
                            popup_head.ToolTip = FindResource("main-noloc") as String;
                        }


                        popup_head.Width = 40;
                        popup_head.Height = 40;
                        popup_head.Source = bmpSource;
                        Grid.SetColumn(popup_head, i + 2);
                        Grid.SetRow(popup_head, 0);
                        map_pop.Children.Add(popup_head);
                    }
                    else
                    {
                        // Same slot layout as above, with the bundled default picture when the
                        // stored record has no pic_str.
                        Image popup_head = new Image();

                        BitmapImage popup_headSource = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                        popup_head.Source = popup_headSource;

                        popup_head.VerticalAlignment = VerticalAlignment.Center;
                        popup_head.HorizontalAlignment = HorizontalAlignment.Center;
                        popup_head.Width = 40;
                        popup_head.Height = 40;

                        if (sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat != "")
                        {
                            popup_head.ToolTip = FindResource("main-showlastloc") as String;
                            double lat_m = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lat);
                            double lon_m = double.Parse(sql_obj.get_map(login_id, table_pic.ElementAt(i).Key).lon);
                            popup_head.MouseLeftButtonUp += delegate
                            {
                                this.MainMap.Position = new PointLatLng(lat_m, lon_m);
                                MainMap.MinZoom = 1;
                                MainMap.MaxZoom = 16;
                                MainMap.Zoom = 16;
                            };
                        }
                        else
                        {
                            popup_head.ToolTip = FindResource("main-noloc") as String;
                        }
                        Grid.SetColumn(popup_head, i + 2);
                        Grid.SetRow(popup_head, 0);
                        map_pop.Children.Add(popup_head);
                    }
                }
            }
            // Right_next stays visible only when there are more than six entries; with exactly
            // six, every entry already fits in the bar.
            if (table_pic.Count <= 6)Right_next.Visibility = Visibility.Hidden;
            // Markers cover every entry, not only the six in the bar, but only those whose stored
            // record has a latitude. An entry without one gets a bar slot but no marker.
            foreach (var item in table_pic)
            {
                if (sql_obj.get_map(login_id, item.Key).lat != "")
                {
                    // The marker picture comes from the table_pic value itself, so it can differ
                    // from the bar picture, which is read from pic_str.
                    string map_tmp = item.Value;
                    if (map_tmp != "")
                    {
                        Image marker_frame = new Image();
                        BitmapImage marker_frame_Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/photoframe.png"));
                        marker_frame.Source = marker_frame_Source;

                        // Each marker shape is a 50 by 60 grid that layers the frame image under
                        // the picture. The picture is 30 by 58 and is pulled out by negative
                        // margins to sit inside the frame.
                        Grid marker_tooltip = new Grid();
                        marker_tooltip.Width = 50;
                        marker_tooltip.Height = 60;

                        marker_frame.Margin = new Thickness(0, 0, 0, 0);
                        marker_tooltip.Children.Add(marker_frame);

                        Image popup_head = new Image();
                        System.Drawing.Bitmap tmp_bp = solvirio_net.BitmapFromBase64(map_tmp);
                        IntPtr hbitm = tmp_bp.GetHbitmap();
                        System.Windows.Media.Imaging.BitmapSource bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hbitm, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(tmp_bp.Width, tmp_bp.Height));
                        DeleteObject(hbitm);
                        tmp_bp.Dispose();
                        popup_head.Width = 30;
                        popup_head.Height = 58;
                        popup_head.Source = bmpSource;
                        popup_head.Margin = new Thickness(-2, -15, 0, -10);
                        // Hovering a marker shows the entry's key.
                        popup_head.ToolTip = item.Key;
                        marker_tooltip.Children.Add(popup_head);

                        marker_tooltip.HorizontalAlignment = HorizontalAlignment.Left;
                        marker_tooltip.VerticalAlignment = VerticalAlignment.Top;
                        // The margin shifts the 50 by 60 grid 24 left and 55 up from where the
                        // shape is placed. It then spans from 24 left to 26 right of that point
                        // and ends 5 below it, so the frame stands over the location.
                        marker_tooltip.Margin = new Thickness(-24, -55, 0, 0);

                        // Latitude and longitude are parsed from the stored record with the
                        // current culture, as in the bar click handlers.
                        GMapMarker marker = new GMapMarker(new PointLatLng(double.Parse(sql_obj.get_map(login_id, item.Key).lat), double.Parse(sql_obj.get_map(login_id, item.Key).lon)));
                        marker.Shape = marker_tooltip;

                        MainMap.Markers.Add(marker);
                    }
                    else
                    {
                        // Same marker layout, with the bundled default picture when the entry's
                        // value is empty.
                        Image marker_frame = new Image();
                        BitmapImage marker_frame_Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/photoframe.png"));
                        marker_frame.Source = marker_frame_Source;

                        Grid marker_tooltip = new Grid();
                        marker_tooltip.Width = 50;
                        marker_tooltip.Height = 60;

                        marker_frame.Margin = new Thickness(0, 0, 0, 0);
                        marker_tooltip.Children.Add(marker_frame);

                        Image popup_head = new Image();
                        BitmapImage popup_headSource = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                        popup_head.Source = popup_headSource;
                        popup_head.Width = 30;
                        popup_head.Height = 58;
                        popup_head.Margin = new Thickness(-2, -15, 0, -10);
                        popup_head.ToolTip = item.Key;
                        marker_tooltip.Children.Add(popup_head);

                        marker_tooltip.HorizontalAlignment = HorizontalAlignment.Left;
                        marker_tooltip.VerticalAlignment = VerticalAlignment.Top;
                        marker_tooltip.Margin = new Thickness(-24, -55, 0, 0);

                        GMapMarker marker = new GMapMarker(new PointLatLng(double.Parse(sql_obj.get_map(login_id, item.Key).lat), double.Parse(sql_obj.get_map(login_id, item.Key).lon)));
                        marker.Shape = marker_tooltip;

                        MainMap.Markers.Add(marker);
                    }
                }
            }
        }

        /// <summary>
        /// Centres the big map on a location shared in a chat, as a click on a contact's picture
        /// in the popup bar does. type is the message type; zoom "0" means the street zoom 16.
        /// lat and lon are converted with the current culture.
        /// </summary>
        public void chat_map(string type, string lat, string lon, string zoom)
        {
            this.MainMap.Position = new PointLatLng(Convert.ToDouble(lat), Convert.ToDouble(lon));
            MainMap.MinZoom = 1;
            MainMap.MaxZoom = 16;
            MainMap.Zoom = Convert.ToDouble(zoom) > 0 ? Convert.ToDouble(zoom) : 16;
        }
    }
}
