/*
 * Runs the main window's member search, its menu commands, the recommendation tiles and the
 * colouring of tab and side controls. Both search paths change image6 to the pressed picture and
 * back, then start a thread. That thread only hands a block to Dispatcher.Invoke, so the server
 * calls and all row building run on the UI thread. Each result becomes a Grid row in
 * tree_search_list, with a context menu that calls add_user_function. The mouse path uses
 * trigger_search to block re-entry, and the Enter path does not use it. Other handlers read shared
 * fields such as table, talk_page, chat_way, chat_id, add_user_check and add_user.
 */
namespace LandeVik
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region--社群搜尋--
        /// <summary>
        /// Only Return starts a search. e.Handled is never set, so every key, Return included,
        /// still goes on to the text box after this tunnelling handler runs.
        /// </summary>
        private void textBox6_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)//搜尋文字格_按下enter
        {
            if (e.Key == System.Windows.Input.Key.Return)//按下 enter 
            {   
                // The pressed picture set here stays visible through the first 200 ms pause
                // further down, before the normal picture is put back.
                image6.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/bnt_search_click.png"));//更換搜尋鈕圖片

                //建立執行緒要執行的委派
                System.Threading.ThreadStart thread = 

                new System.Threading.ThreadStart(() => {
                    // 這裡是執行緒執行的事情，傳入一個 ThreadStart 委派
                    //Delegate形式: 是C#語言中用來把一個方法(Method)當做參數(Parameter)傳遞的一種形式。 

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        // The thread started below does nothing but forward this block through
                        // Dispatcher.Invoke, so the code from here runs on the UI thread. Clearing
                        // first makes each search replace the previous rows instead of adding to
                        // them.
                        tree_search_list.Items.Clear();//把查詢結果的 treeview 清空

                        //----沒有輸入任何文字，return
                        if (textBox6.Text == "")
                        {

                            // Only an exactly empty string takes this branch. Text made only of
                            // spaces goes to the server as a query. The 100 ms pause blocks the UI
                            // thread before the normal picture returns and the main-pky prompt
                            // appears.
                            System.Threading.Thread.Sleep(100);
                            image6.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));//更換搜尋鈕圖片

                            System.Windows.MessageBoxResult boxresult = System.Windows.MessageBox.Show(this.FindResource("main-pky") as string);//輸入搜尋關鍵字

                        }
                        else
                        {
                            //----訪問server--取得搜尋結果
                            Newtonsoft.Json.Linq.JArray results = solvirio_net.get_search(textBox6.Text);

                            //----依照搜尋結果長度，建立treeview
                            for (int i = 0; i < results.Count; i++)
                            {
                                //----解JSON
                                Newtonsoft.Json.Linq.JObject j = Newtonsoft.Json.Linq.JObject.Parse(results[i].ToString());
                                // Each array element is turned back into text and parsed again as
                                // a JObject. One JToken variable is reused for all three lookups,
                                // so every string must be read right after its own TryGetValue
                                // call.
                                Newtonsoft.Json.Linq.JToken value;
                                j.TryGetValue("user_id", out value); string user_id = value.ToString();
                                j.TryGetValue("fullname", out value); string fullname = value.ToString();
                                j.TryGetValue("city", out value); string city = value.ToString();
                                // Debug.Print is conditional on the DEBUG symbol, so builds
                                // without it drop this trace.
                                System.Diagnostics.Debug.Print(user_id);

                                //----建立grid
                                System.Windows.Controls.Grid user = new System.Windows.Controls.Grid();

                                //----設定grid寬高
                                user.Width = 315;
                                // Each row takes 45 px plus 3 px above and 3 px below, so 51 px in
                                // all. For example, four results stack to 204 px.
                                user.Height = 45;
                                user.Margin = new System.Windows.Thickness(0, 3, 0, 3);

                                //----滑鼠左鍵click row --> expanded
                                user.MouseLeftButtonUp += (s, ee) =>
                                {
                                    // A left click on any row only sets the whole tree_search_list
                                    // to expanded. No per-row state changes.
                                    tree_search_list.IsExpanded = true;

                                };
                                //----右鍵選單 加入好友
                                System.Windows.Controls.ContextMenu label_menu = new System.Windows.Controls.ContextMenu();
                                // Each row gets its own ContextMenu instance, so menus are never
                                // shared between rows.
                                user.ContextMenu = label_menu;

                                System.Windows.Controls.MenuItem p = new System.Windows.Controls.MenuItem();
                                // FindResource throws if the key is missing. If the resource is
                                // not a string, the as-cast gives a null header.
                                p.Header = this.FindResource("main-adduser") as string;
                                p.Click += (s, ee) => {

                                    // user_id is a new local on each loop pass, so each row's menu
                                    // item adds the member shown on that row.
                                    add_user_function(user_id);

                                };

                                label_menu.Items.Add(p);

                                //----user_id
                                System.Windows.Controls.Label user_name = new System.Windows.Controls.Label();
                                user_name.Content = user_id;
                                // The left margin of 55 leaves room for the avatar: 5 px border
                                // margin, 1 px border, 40 px image and 1 px border end at 47,
                                // which leaves an 8 px gap.
                                user_name.Margin = new System.Windows.Thickness(55, 2, 0, 0);
                                user_name.FontSize = 14;
                                user.Children.Add(user_name);

                                //----顯示那裡
                                System.Windows.Controls.Label city_s = new System.Windows.Controls.Label();
                                // The city label's top margin of 15 puts it below the id label at
                                // 2. If the prefix resource is not a string, the null from the
                                // as-cast concatenates as empty, so only the city shows.
                                city_s.Content = (this.FindResource("main-searchresul-city") as string) + city;//顯示
                                city_s.FontSize = 14;
                                city_s.Margin = new System.Windows.Thickness(55, 15, 0, 0);
                                user.Children.Add(city_s);

                                //----取得大頭貼
                                string picture_s = solvirio_net.get_search_picture(user_id);
                                // A non-empty reply from get_search_picture is treated as Base64
                                // image data, and an empty reply selects the bundled placeholder.
                                // There is one server request per result row, made on the UI
                                // thread.
                                if (picture_s != "")
                                {
                                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();

                                    System.Drawing.Bitmap bmp = solvirio_net.BitmapFromBase64(picture_s);
                                    // GetHbitmap creates a GDI bitmap handle that the caller has
                                    // to release. The order matters: the handle is converted first
                                    // and only then released.
                                    System.IntPtr ip = bmp.GetHbitmap();

                                    // CreateBitmapSourceFromHBitmap copies the pixels into a WPF
                                    // BitmapSource at the bitmap's own width and height. After
                                    // that, bs no longer needs ip or bmp.
                                    System.Windows.Media.Imaging.BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                                    // ip and bmp are released here, once their pixels already live
                                    // in bs.
                                    DeleteObject(ip);
                                    bmp.Dispose();
                                    // The image's Stretch stays at WPF's default of Uniform. A
                                    // non-square picture therefore keeps its aspect inside the 40
                                    // by 40 box, unlike the Fill used on the recommendation tiles.
                                    image.Width = 40;
                                    image.Height = 40;
                                    image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                    image.Source = bs;

                                    //加上框框
                                    System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                                    // With a 1 px border round a 40 px image, the framed avatar is
                                    // 42 px tall. Centred in the 45 px row, that leaves 1.5 px
                                    // above and below.
                                    border.BorderThickness = new System.Windows.Thickness(1d, 1d, 1d, 1d);
                                    border.BorderBrush = System.Windows.Media.Brushes.Black;
                                    border.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                                    border.Child = image;
                                    border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                                    // Grid draws later children on top. The labels start at x 55
                                    // and the frame ends at x 47, so nothing overlaps.
                                    user.Children.Add(border);


                                }
                                else//沒有大頭貼，預設使用那張
                                {
                                    // The placeholder comes from the application's packed
                                    // resources and is scaled into the same 40 by 40 box as a
                                    // downloaded picture, so rows line up whether or not a picture
                                    // exists.
                                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                                    //調整撐開
                                    System.Windows.Media.Imaging.BitmapImage logo = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                                    image.Source = logo;
                                    image.Width = 40;
                                    image.Height = 40;
                                    image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                    //加上框框
                                    System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                                    border.BorderThickness = new System.Windows.Thickness(1d, 1d, 1d, 1d);
                                    border.BorderBrush = System.Windows.Media.Brushes.Black;
                                    border.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                                    border.Child = image;
                                    border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                                    user.Children.Add(border);
                                }

                                //----treeview item
                                tree_search_list.Items.Add(user);

                            }

                            // The list is expanded even when the search returned no rows.
                            tree_search_list.IsExpanded = true;//treeview要展開

                        }
                    }));
                });
                // th是一個Thread物件，還沒開始執行
                System.Threading.Thread th = new System.Threading.Thread(thread);

                #region--計時ui--

                // Refresh and the two 200 ms sleeps run on the UI thread before the worker starts.
                // Results therefore begin building at least 400 ms after the key press.
                image6.Refresh();
                System.Threading.Thread.Sleep(200);

                image6.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));//更換搜尋鈕圖片
                image6.Refresh();
                System.Threading.Thread.Sleep(200);

                #endregion

                // As a background thread it cannot keep the process alive after the window's
                // foreground threads end.
                th.IsBackground = true;
                th.Start();

            }
        }
        private void image6_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        private void image6_click()
        {

        }
        /// <summary>
        /// Mouse-down, not mouse-up, starts this search. trigger_search is set here and cleared
        /// only at the end of the dispatched block, so clicks that arrive while a search is pending
        /// return at once.
        /// </summary>
        private void image6_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)//社群搜尋鈕
        {
            if (trigger_search == true)
                return;
            trigger_search = true;
            

            // On this path the list is cleared right away, before the flash. The Enter path clears
            // it inside the dispatched block instead.
            tree_search_list.Items.Clear();//清空
            // The thread object is created now but started only after the 400 ms flash below.
            System.Threading.Thread thread = new System.Threading.Thread(

                new System.Threading.ThreadStart(() => {

                    // 這裡是執行緒執行的事情，傳入一個 ThreadStart 委派
                    //Delegate形式: 是C#語言中用來把一個方法(Method)當做參數(Parameter)傳遞的一種形式。 

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {

                        //----沒有輸入任何文字，return
                        if (textBox6.Text == "")
                        {

                            // Even on this empty-text branch, control still reaches the flag reset
                            // after the if/else, so the next click can search.
                            System.Threading.Thread.Sleep(100);
                            image6.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));//更換搜尋鈕圖片

                            System.Windows.MessageBoxResult boxresult = System.Windows.MessageBox.Show(this.FindResource("main-pky") as string);//輸入搜尋關鍵字

                        }
                        else
                        {
                            // Any exception while fetching or building rows ends the loop. Rows
                            // already added stay in the list, and the expansion line is skipped.
                            // Execution then continues after the catch.
                            try
                            {
                                //----訪問server--取得搜尋結果
                                Newtonsoft.Json.Linq.JArray results = solvirio_net.get_search(textBox6.Text);

                                //----依照搜尋結果長度，建立treeview
                                for (int i = 0; i < results.Count; i++)
                                {
                                    //----解JSON
                                    Newtonsoft.Json.Linq.JObject j = Newtonsoft.Json.Linq.JObject.Parse(results[i].ToString());
                                    // Same field reading as the Enter path: one shared JToken,
                                    // with each value read right after its own lookup.
                                    Newtonsoft.Json.Linq.JToken value;
                                    j.TryGetValue("user_id", out value); string user_id = value.ToString();
                                    j.TryGetValue("fullname", out value); string fullname = value.ToString();
                                    j.TryGetValue("city", out value); string city = value.ToString();

                                    //----建立grid
                                    System.Windows.Controls.Grid user = new System.Windows.Controls.Grid();

                                    //----設定grid寬高
                                    user.Width = 315;
                                    // The row size, margins and child layout copy the Enter path.
                                    // Layout changes need to be made in both places to keep the
                                    // two result lists alike.
                                    user.Height = 45;
                                    user.Margin = new System.Windows.Thickness(0, 3, 0, 3);

                                    //----滑鼠左鍵click row --> expanded
                                    user.MouseLeftButtonUp += (s, ee) =>
                                    {
                                        // A click anywhere on a row only expands tree_search_list.
                                        tree_search_list.IsExpanded = true;

                                    };

                                    //----右鍵選單 加入好友
                                    System.Windows.Controls.ContextMenu label_menu = new System.Windows.Controls.ContextMenu();
                                    // Every row owns its own menu and menu item, created fresh on
                                    // each loop pass.
                                    user.ContextMenu = label_menu;

                                    System.Windows.Controls.MenuItem p = new System.Windows.Controls.MenuItem();
                                    p.Header = this.FindResource("main-adduser") as string;
                                    p.Click += (s, ee) => {

                                        add_user_function(user_id);
                                        // table is checked after add_user_function returns.
                                        // label12 is cleared only if user_id is already a key of
                                        // table at that moment.
                                        if (table.ContainsKey(user_id))
                                        {
                                           // Once the member is a contact, these results also
                                           // clear label12; the Enter-key results do not.
                                           label12.Content = "";
                                        }
                                    };

                                        // The item is added to the menu after its Click handler is
                                        // attached.
                                        label_menu.Items.Add(p);


                                    //----user_id
                                    System.Windows.Controls.Label user_name = new System.Windows.Controls.Label();
                                    // The id label uses the same 55 px left offset as the Enter
                                    // path, which clears the 47 px avatar frame.
                                    user_name.Content = user_id;
                                    user_name.Margin = new System.Windows.Thickness(55, 2, 0, 0);
                                    user_name.FontSize = 14;
                                    user.Children.Add(user_name);

                                    //----顯示那裡
                                    System.Windows.Controls.Label city_s = new System.Windows.Controls.Label();
                                    // The city text is the resource prefix joined directly to the
                                    // server's city value, with no separator added.
                                    city_s.Content = (this.FindResource("main-searchresul-city") as string) + city;//顯示
                                    city_s.FontSize = 14;
                                    city_s.Margin = new System.Windows.Thickness(55, 15, 0, 0);
                                    user.Children.Add(city_s);

                                    //----取得大頭貼
                                    string picture_s = solvirio_net.get_search_picture(user_id);
                                    // As on the Enter path, an empty picture reply selects the
                                    // placeholder image and anything else is decoded as Base64.
                                    if (picture_s != "")
                                    {
                                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();

                                        System.Drawing.Bitmap bmp = solvirio_net.BitmapFromBase64(picture_s);
                                        System.IntPtr ip = bmp.GetHbitmap();

                                        System.Windows.Media.Imaging.BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                                        // The GDI handle is released only after its pixels have
                                        // been copied into bs, then the source Bitmap is disposed.
                                        DeleteObject(ip);
                                        bmp.Dispose();
                                        // A 40 by 40 box with the default Uniform stretch keeps
                                        // the picture's aspect.
                                        image.Width = 40;
                                        image.Height = 40;
                                        image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                        image.Source = bs;

                                        //加上框框
                                        System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                                        border.BorderThickness = new System.Windows.Thickness(1d, 1d, 1d, 1d);
                                        border.BorderBrush = System.Windows.Media.Brushes.Black;
                                        border.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                                        border.Child = image;
                                        border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                                        // The frame is added after both labels, at x 5 to 47, left
                                        // of the 55 px label offset.
                                        user.Children.Add(border);


                                    }
                                    else//沒有大頭貼，預設使用那張
                                    {
                                        // The placeholder gets the same size, alignment and frame
                                        // as a downloaded picture.
                                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                                        //調整撐開
                                        System.Windows.Media.Imaging.BitmapImage logo = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                                        image.Source = logo;
                                        image.Width = 40;
                                        image.Height = 40;
                                        image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                        //加上框框
                                        System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                                        border.BorderThickness = new System.Windows.Thickness(1d, 1d, 1d, 1d);
                                        border.BorderBrush = System.Windows.Media.Brushes.Black;
                                        border.Margin = new System.Windows.Thickness(5, 0, 0, 0);
                                        border.Child = image;
                                        border.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                        border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                                        // Both picture branches end by adding a frame, so each row
                                        // has exactly three children: two labels and one framed
                                        // image.
                                        user.Children.Add(border);
                                    }

                                    //----treeview item
                                    tree_search_list.Items.Add(user);

                                }
                                // Expansion runs only if the whole loop finished without an
                                // exception.
                                tree_search_list.IsExpanded = true;//treeview要展開
                            }
                            catch { }

                            // This sits after the try/catch, so image6 is enabled again whether
                            // the search succeeded or failed. The empty-text branch does not touch
                            // IsEnabled.
                            image6.IsEnabled= true;
                        }

                        // The reset sits outside the if/else, so both the empty-text and the
                        // search branch release the guard.
                        trigger_search = false;

                    }));
                }));
            // thread是一個Thread物件，還沒開始執行

            #region--計時ui--

            image6.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/bnt_search_click.png"));//更換搜尋鈕圖片
            // These two 200 ms sleeps block the UI thread while trigger_search is already true.
            image6.Refresh();
            System.Threading.Thread.Sleep(200);

            image6.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/bnt_search.png"));//更換搜尋鈕圖片
            image6.Refresh();
            System.Threading.Thread.Sleep(200);

            #endregion
            // The worker is marked background and started last, after the flash, just as on the
            // Enter path.
            thread.IsBackground = true;
            thread.Start();


            
        }
        #endregion

        #region--選單內容--


        private void MenuItem_Click(object sender, System.Windows.RoutedEventArgs e)//隱私權政策
        {
            // Process.Start with a web address hands it to the shell, which opens the default
            // handler.
            System.Diagnostics.Process.Start("http://www.product.example/privacy.html");
        }
        private void MenuItem_Click_1(object sender, System.Windows.RoutedEventArgs e)//客戶意見
        {
            System.Diagnostics.Process.Start("http://www.product.example/feedback.html");
        }
        /// <summary>
        /// The logout request is sent first, and only then is login_win closed.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)//登出
        {
            solvirio_net.get_renew_logout();
            this.login_win.Close();
        }
        /// <summary>
        /// ShowDialog blocks until the adduser dialog closes. Only after that are add_user_check
        /// and add_user read.
        /// </summary>
        private void MenuItem_Click_4(object sender, System.Windows.RoutedEventArgs e)/*加好友*/
        {
            adduser adduser = new adduser() { Title = this.FindResource("main-adduserto") as string };
            adduser.ShowDialog();
            if (add_user_check)
            {
                // The new entry goes into the tree only when the flag is true after the dialog
                // closes.
                add_user_tree_list(add_user);
            }
            // The flag is reset whatever happened. A later dialog that does not set it again adds
            // nothing.
            add_user_check = false;
        }
        #endregion

        #region--treeview--

        private void tree_list_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           
        }
        #endregion

        #region--tabItem_focus--

        /// <summary>
        /// Four handlers and two menu commands share one scheme: exactly one of b1 to b4 gets
        /// #FF7ECDF4 and the other three get #FFDDDDDD. tabItem2 maps to b1, tabItem4 to b2,
        /// tabItem5 to b3 and tabItem6 to b4.
        /// </summary>
        private void tabItem4_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Media.BrushConverter tabItem_background = new System.Windows.Media.BrushConverter();
            b2.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FF7ECDF4");

            b1.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b3.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b4.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");

        }
        private void tabItem6_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // The tiles are built only while scrollViewer1.IsLoaded is false. Once it is loaded,
            // focusing this tab changes nothing, not even the b1 to b4 colours, because those are
            // set inside the dispatched block.
            if (scrollViewer1.IsLoaded)
                return;

            //----loading pic
            loading.Visibility = System.Windows.Visibility.Visible;
            #region--前ui--

            // The loading image is shown and the old content removed. A 300 ms sleep on the UI
            // thread then comes before the worker is created.
            loading.Refresh();
            scrollViewer1.Content = null;
            scrollViewer1.Refresh();
            System.Threading.Thread.Sleep(300);

            #endregion

            // IsBackground is left at its default of false here, unlike the two search threads.
            System.Threading.Thread thread = new System.Threading.Thread(

                new System.Threading.ThreadStart(() => {

                    // 這裡是執行緒執行的事情，傳入一個 ThreadStart 委派
                    //Delegate形式: 是C#語言中用來把一個方法(Method)當做參數(Parameter)傳遞的一種形式。 

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        // The colours for this tab are applied in the dispatched block, together
                        // with the grid rebuild.
                        System.Windows.Media.BrushConverter tabItem_background = new System.Windows.Media.BrushConverter();
                        b4.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FF7ECDF4");
                        b1.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
                        b2.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
                        b3.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");

                        // Each recommendation gets its own child Grid inside main_Grid, all at the
                        // same origin. Position comes only from the Margin of each border and
                        // label.
                        System.Windows.Controls.Grid main_Grid = new System.Windows.Controls.Grid();
                        // The tiles start at x 20, y 1, and their labels at x 20, y 61. Image
                        // frames step 85 px across and label positions step 84 px. Both counters
                        // wrap every five items, which adds 100 px to the row.
                        int xAxis = 20;
                        int yAxis = 1;
                        int x2Axis = 20;
                        int y2Axis = 61;
                        System.Collections.Generic.List<LIB_HTTP.http_lib.recommandation> all = new System.Collections.Generic.List<LIB_HTTP.http_lib.recommandation>();
                        // The list returned by get_recommandation replaces the empty one above.
                        // Each entry later costs one picture request on the UI thread.
                        all = solvirio_net.get_recommandation();
                        for (int i = 0; i < all.Count; i++)
                        {
                            System.Windows.Controls.Grid child = new System.Windows.Controls.Grid();

                            string picture_s = solvirio_net.get_search_picture(all[i].user_id);
                            // member_id is declared inside the loop body, so each click handler
                            // captures its own member id.
                            string member_id = all[i].user_id;
                            // As in search, an empty picture reply selects the placeholder and
                            // anything else is decoded as Base64.
                            if (picture_s != "")
                            {
                                System.Windows.Controls.Image test = new System.Windows.Controls.Image();
                                System.Drawing.Bitmap bmp = solvirio_net.BitmapFromBase64(picture_s);
                                System.IntPtr ip = bmp.GetHbitmap();
                                System.Windows.Media.Imaging.BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
                                DeleteObject(ip);
                                bmp.Dispose();
                                test.Source = bs;
                                test.Width = 64;
                                test.Height = 64;
                                // Fill stretches every picture to exactly 64 by 64, whatever its
                                // aspect.
                                test.Stretch = System.Windows.Media.Stretch.Fill;
                                test.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                test.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                // table is read when the click happens, not when the tile is
                                // built. A member who becomes a contact after the grid was drawn
                                // therefore opens a chat.
                                test.MouseLeftButtonUp += (s, ee) =>
                                {


                                    // A contact's chat opens; anyone else is offered as a contact.
                                    if (table.ContainsKey(member_id)) talk_to(member_id);
                                    else add_user_function(member_id);
                                };

                                System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                                border.BorderThickness = new System.Windows.Thickness(1d, 1d, 1d, 1d);
                                border.BorderBrush = System.Windows.Media.Brushes.Black;
                                border.Margin = new System.Windows.Thickness(xAxis, yAxis, 0, 0);
                                border.Child = test;
                                border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                child.Children.Add(border);

                                // The step of 85 is the 64 px image plus a 2 px border plus a 19
                                // px gap. Tiles 0 to 4 land at x 20, 105, 190, 275 and 360.
                                xAxis += 85;

                                // After every fifth tile, x returns to 20 and y grows by 100. For
                                // example, i = 4 gives (4 + 1) % 5 == 0, so tile 5 sits at (20,
                                // 101).
                                if ((i + 1) % 5 == 0)
                                {
                                    yAxis += 100;
                                    xAxis = 20;
                                }

                            }
                            else
                            {
                                // The placeholder branch advances and wraps the counters exactly
                                // as the picture branch does, so a tile's position does not depend
                                // on whether it has a picture.
                                System.Windows.Controls.Image test = new System.Windows.Controls.Image();
                                System.Windows.Media.Imaging.BitmapImage logo = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/i_photo_72X72.png"));
                                test.Source = logo;
                                test.Width = 64;
                                test.Height = 64;
                                test.Stretch = System.Windows.Media.Stretch.Fill;
                                test.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                test.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                test.MouseLeftButtonUp += (s, ee) =>
                                {

                                    if (table.ContainsKey(member_id)) talk_to(member_id);
                                    else add_user_function(member_id);
                                };
                                System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                                border.BorderThickness = new System.Windows.Thickness(1d, 1d, 1d, 1d);
                                border.BorderBrush = System.Windows.Media.Brushes.Black;
                                border.Margin = new System.Windows.Thickness(xAxis, yAxis, 0, 0);
                                border.Child = test;
                                border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                                border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                                child.Children.Add(border);

                                xAxis += 85;

                                if ((i + 1) % 5 == 0)
                                {
                                    yAxis += 100;
                                    xAxis = 20;
                                }
                            }

                            // The label shows the member id, positioned by its own counters,
                            // x2Axis and y2Axis.
                            System.Windows.Controls.Label xx = new System.Windows.Controls.Label();
                            xx.Content = all[i].user_id;
                            xx.FontSize = 12;
                            xx.Margin = new System.Windows.Thickness(x2Axis, y2Axis, 0, 0);
                            // Label x positions run 20, 104, 188, 272 and 356, then wrap with
                            // y2Axis going 61 to 161.
                            x2Axis += 84;

                            if ((i + 1) % 5 == 0)
                            {
                                y2Axis += 100;
                                x2Axis = 20;

                            }

                            // The menu is attached to the whole child grid, so a right click on
                            // either the image or the label opens it.
                            System.Windows.Controls.ContextMenu label_menu = new System.Windows.Controls.ContextMenu();
                            child.ContextMenu = label_menu;

                            System.Windows.Controls.MenuItem p = new System.Windows.Controls.MenuItem();
                            p.Header = this.FindResource("main-adduser") as string;
                            p.Click += (s, ee) => {

                                // member_id is declared inside the loop, so each menu item adds the
                                // member of its own tile.
                                add_user_function(member_id);

                            };

                            label_menu.Items.Add(p);
                            // The label is added after the border, so where they overlap it is
                            // drawn on top.
                            child.Children.Add(xx);
                            main_Grid.Children.Add(child);

                        }
                        // The finished grid replaces the content that was cleared above, and the
                        // loading image is hidden only after every tile exists.
                        scrollViewer1.Content = main_Grid;
                        loading.Visibility = System.Windows.Visibility.Hidden;
                        loading.Refresh();
                    }));
                }));
            // thread是一個Thread物件，還沒開始執行
            thread.Start();




        }



        private void tabItem3_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // tabItem3 and tabItem1 swap the same two brushes between L1 and L2, so exactly one of
            // them is LightBlue.
            L2.Background = System.Windows.Media.Brushes.LightBlue;
            L1.Background = System.Windows.Media.Brushes.NavajoWhite;
        }
        private void tabItem1_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            L1.Background = System.Windows.Media.Brushes.LightBlue;
            L2.Background = System.Windows.Media.Brushes.NavajoWhite;
        }

        /// <summary>
        /// tabItem2 sets b1 active and the other three inactive.
        /// </summary>
        private void tabItem2_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Media.BrushConverter tabItem_background = new System.Windows.Media.BrushConverter();
            b1.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FF7ECDF4");
            b2.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b3.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b4.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
        }


        /// <summary>
        /// tabItem5 sets b3 active and the other three inactive.
        /// </summary>
        private void tabItem5_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Media.BrushConverter tabItem_background = new System.Windows.Media.BrushConverter();
            b3.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FF7ECDF4");
            b1.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b2.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b4.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
        }

        /// <summary>
        /// Shows tabControl2, hides grid1 and selects tabItem5. It also sets b3's colours directly,
        /// the same as tabItem5_GotFocus, so they are correct even if that handler does not run on
        /// selection.
        /// </summary>
        private void MenuItem_Click_3(object sender, System.Windows.RoutedEventArgs e)
        {
            tabControl2.Visibility = System.Windows.Visibility.Visible;
            grid1.Visibility = System.Windows.Visibility.Hidden;

            tabItem5.IsSelected = true;
            System.Windows.Media.BrushConverter tabItem_background = new System.Windows.Media.BrushConverter();
            b3.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FF7ECDF4");
            b1.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b2.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b4.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
        }

        /// <summary>
        /// Same as the command above, but for tabItem4 and b2.
        /// </summary>
        private void MenuItem_Click_2(object sender, System.Windows.RoutedEventArgs e)
        {
            tabControl2.Visibility = System.Windows.Visibility.Visible;
            grid1.Visibility = System.Windows.Visibility.Hidden;

            tabItem4.IsSelected = true;
            System.Windows.Media.BrushConverter tabItem_background = new System.Windows.Media.BrushConverter();
            b2.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FF7ECDF4");
            b1.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b3.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
            b4.Background = (System.Windows.Media.Brush)tabItem_background.ConvertFrom("#FFDDDDDD");
        }



        #endregion

        #region--image8_MouseLeftButtonDown--

        private void image8_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)//位置鈕
        {
            // image8 toggles between two tabs. When tabItem8 is selected it selects tabItem7, and
            // otherwise it selects tabItem8. It also swaps which of s1 and s2 gets the blue
            // gradient and changes image8's picture.
            if (tabItem8.IsSelected)
            {
                #region--設定起始顏色為藍色--
                System.Windows.Media.Color topColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF9CE2F3");
                System.Windows.Media.Color bottomColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF2BCEF7");
                // The brush runs from start point (0.5, 1) to end point (0.5, 0), so bottomColor
                // sits at the bottom edge and topColor at the top edge.
                System.Windows.Media.LinearGradientBrush linearGradientBrush1 = new System.Windows.Media.LinearGradientBrush(bottomColor, topColor, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
                #endregion

                #region--設定起始顏色為灰色--
                System.Windows.Media.Color topColor2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9BCBD");
                System.Windows.Media.Color bottomColor2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF747676");
                System.Windows.Media.LinearGradientBrush linearGradientBrush2 = new System.Windows.Media.LinearGradientBrush(bottomColor2, topColor2, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
                #endregion

                s1.Background = linearGradientBrush1;
                s2.Background = linearGradientBrush2;
                // In this branch the colours are applied before the tab selection changes.
                tabItem7.IsSelected = true;
                image8.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/map_g.png"));
            }
            else
            {
                // In this branch the tab is selected first and the brushes come after.
                tabItem8.IsSelected = true;
                #region--設定起始顏色為藍色--
                System.Windows.Media.Color topColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF9CE2F3");
                System.Windows.Media.Color bottomColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF2BCEF7");
                System.Windows.Media.LinearGradientBrush linearGradientBrush1 = new System.Windows.Media.LinearGradientBrush(bottomColor, topColor, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
                #endregion

                #region--設定起始顏色為灰色--
                System.Windows.Media.Color topColor2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9BCBD");
                System.Windows.Media.Color bottomColor2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF747676");
                System.Windows.Media.LinearGradientBrush linearGradientBrush2 = new System.Windows.Media.LinearGradientBrush(bottomColor2, topColor2, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
                #endregion

                s1.Background = linearGradientBrush2;
                // s2 gets the blue gradient and s1 the grey one, the reverse of the other branch.
                s2.Background = linearGradientBrush1;
                image8.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/chat_g.png"));
            }
        }
        #endregion
        #region--記憶體選取返回--

        private void tabItem7_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            #region--設定起始顏色為藍色--
            System.Windows.Media.Color topColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF9CE2F3");
            System.Windows.Media.Color bottomColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF2BCEF7");
            System.Windows.Media.LinearGradientBrush linearGradientBrush1 = new System.Windows.Media.LinearGradientBrush(bottomColor, topColor, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
            #endregion

            #region--設定起始顏色為灰色--
            System.Windows.Media.Color topColor2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFB9BCBD");
            System.Windows.Media.Color bottomColor2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF747676");
            System.Windows.Media.LinearGradientBrush linearGradientBrush2 = new System.Windows.Media.LinearGradientBrush(bottomColor2, topColor2, new System.Windows.Point(0.5, 1), new System.Windows.Point(0.5, 0));
            #endregion

            s1.Background = linearGradientBrush1;
            s2.Background = linearGradientBrush2;
            // Unless talk_page is already "message", the last conversation is reopened according
            // to chat_way. "chatroom" calls chatroom_to with chat_server and chat_id, "chat" calls
            // talk_to with chat_id, and any other value reopens nothing.
            if (talk_page != "message")
            {
                if (chat_way == "chatroom") chatroom_to(chat_server, chat_id);
                if (chat_way == "chat") talk_to(chat_id);

            }
            image8.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/Images/map_g.png"));
            // Setting talk_page to "message" stops later focus events from reopening the
            // conversation until something else changes talk_page.
            talk_page = "message";
            // The layout switch runs only while image13 is hidden. It shows image13 itself, so the
            // switch does not repeat until something hides image13 again.
            if (image13.Visibility == System.Windows.Visibility.Hidden)
            {

                if (image2.IsVisible)
                {
                    // With image2 visible, tabControl3 spans 138 to 360. Without it, it spans 37
                    // to 360. In both cases the bottom edge is at 360, and r1 and SCV change by
                    // the same 101 px.
                    tabControl3.Height = 222;
                    tabControl3.Margin = new System.Windows.Thickness(0, 138, 0, 0);
                    r1.Height = 225;
                    SCV.Height = 185;
                }
                else
                {
                    tabControl3.Height = 323;
                    tabControl3.Margin = new System.Windows.Thickness(0, 37, 0, 0);

                    r1.Height = 326;
                    SCV.Height = 286;
                }
                // richTextBox2 is set to 95 px tall at top 191, so its bottom edge is at 286.
                richTextBox2.Height = 95;
                richTextBox2.Margin = new System.Windows.Thickness(0, 191, 0, 0);
                // image18 to image21, textBox7 and rectangle10 are hidden, and image13 to image16
                // and rectangle9 are shown in their place.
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
            }
        }
        #endregion



    }
}
