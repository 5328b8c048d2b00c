/*
 * Handles the sending side of the chat window: picture messages, text and geo messages typed into
 * richTextBox2, profile picture upload, language switching and a few pointer and sound handlers.
 * The chat_way field picks between direct calls (value "chat") and room calls (value "chatroom")
 * on solvirio_net, using the shared chat_id, chat_server and login_id fields. An empty reply from
 * the network layer is treated as a lost session: the user is told and the window closes. A
 * non-empty reply is stored through sql_obj, and the sent message is shown as a new three-column
 * row (nickname, content, time) at the bottom of grid_tmp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using System.IO;

using LIB_HTTP;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using System.Data.SQLite;
using Newtonsoft.Json;
using SQL_LIB;


namespace LandeVik
{
    /// <summary>
    /// MainWindow.xaml interaction logic
    /// </summary> 
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Lets the user pick a PNG or JPG, shrinks it, saves it as temp.jpg under db_local and
        /// sends it as base64 to the current chat or room. The server reply is used as the send
        /// time, both for the local store and for the row added to grid_tmp. temp.jpg is deleted
        /// only on the success path at the end.
        /// </summary>
        private void send_pic()
        {
            Microsoft.Win32.OpenFileDialog dlg0 = new Microsoft.Win32.OpenFileDialog();
            dlg0.DefaultExt = ".png;.jpg";
            dlg0.Filter = "Image Files (*.png, *.jpg)|*.png;*.jpg";

            Nullable<bool> result0 = dlg0.ShowDialog();
            if (result0 == true)
            { 
                string filename = dlg0.FileName;

                string temp_jpg = this.db_local + "\\temp.jpg";

                // open bitmap from filename 
                Uri uri = new Uri(filename);
                // The BitmapImage is loaded only to read the source's pixel size; the scaled copy
                // is made separately by ResizeImage.
                BitmapImage bmp = new BitmapImage();

                bmp.BeginInit();
                bmp.UriSource = uri;
                bmp.EndInit();

                int pixel_height = bmp.PixelHeight;
                int pixel_width = bmp.PixelWidth;

                int final_width = 0;
                int final_height = 0;


                // Freezing makes the decoded bitmap read-only; it is not used again after the size
                // has been read.
                bmp.Freeze();


                // The longer of pixel_width and pixel_height is capped at 320 and the other side
                // keeps the ratio. For example, pixel_width 640 and pixel_height 480 give
                // final_width 320 and final_height 240, while 200 by 150 stays as it is.
                if (pixel_width <= 320 && pixel_height <= 320)
                {
                    final_height = pixel_height;
                    final_width = pixel_width;
                }
                else if (pixel_width >= pixel_height && pixel_width > 320)
                {
                    final_width = 320;
                    // The cast truncates. For example, 333 by 1000 takes the next branch instead
                    // and gives final_height 320 and final_width (int)(333 * 0.32) = 106.
                    final_height = (int)(pixel_height * (320.0 / pixel_width));
                }
                else if (pixel_width < pixel_height && pixel_height > 320)
                {
                    final_height = 320;
                    final_width = (int)(pixel_width * (320.0 / pixel_height));
                }

                // The three branches above cover every size, so final_width and final_height are
                // always set before this call.
                System.Drawing.Bitmap resized0 = ResizeImage(filename, final_width, final_height);
                IntPtr hBitmap0 = resized0.GetHbitmap();
                BitmapSource src0 = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap0, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(final_width, final_height));
                // GetHbitmap creates a GDI bitmap handle that must be released with DeleteObject
                // once src0 has been built; the System.Drawing bitmap is disposed right after.
                DeleteObject(hBitmap0);
                resized0.Dispose();

                // The JPEG is written to disk so the bytes that are sent, stored and shown all
                // come from the same encoded file.
                FileStream stream = new FileStream(temp_jpg, FileMode.Create);
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(src0));
                encoder.Save(stream);
                stream.Close();


                string reply_spoke = "";

                 // If chat_way is neither "chat" nor "chatroom", reply_spoke stays empty and the
                 // kickout path below runs.
                 if(chat_way == "chat") reply_spoke = solvirio_net.pic_send(chat_id, Convert.ToBase64String(File.ReadAllBytes(temp_jpg)));

                if (chat_way == "chatroom")
                    reply_spoke = solvirio_net.get_chatroom_speak_pic(chat_server, chat_id, Convert.ToBase64String(File.ReadAllBytes(temp_jpg)));

                 // An empty reply closes the window and returns, so nothing is stored or shown.
                 if (reply_spoke == "")
                 {
                     MessageBox.Show(this.FindResource("main-kickout") as string);
                     this.Close();
                     return;
                 }


                MessageBoxResult mb_result = System.Windows.MessageBox.Show(this.FindResource("main-pic-ok") as string);

                // The message is stored with type "photo", the base64 JPEG as its content and the
                // server reply as its last argument.
                if(chat_way == "chatroom" && reply_spoke != "")
                    sql_obj.add_new_msg_group(login_id, chat_id, chat_id, login_id, Convert.ToBase64String(File.ReadAllBytes(temp_jpg)), "", "", "photo", reply_spoke);
                else if (chat_way == "chat" && reply_spoke != "")
                    sql_obj.add_new_msg(login_id, chat_id, login_id, Convert.ToBase64String(File.ReadAllBytes(temp_jpg)), "", "", "photo", reply_spoke);

                 RowDefinition tmpRow_0 = new RowDefinition();
                 tmpRow_0.Height = GridLength.Auto;
                 grid_tmp.RowDefinitions.Add(tmpRow_0);

                 // The reply is read as seconds since 1970-01-01. The DateTime has unspecified
                 // kind, so ToLocalTime treats it as UTC. A reply that is not a number makes
                 // double.Parse throw.
                 DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(double.Parse(reply_spoke));
                 dt = dt.ToLocalTime();

                 string show_time = string.Format("{0:00}", dt.Hour) + " : " + string.Format("{0:00}", dt.Minute);

                 // The hour stays in 24-hour form and only a prefix is added. For example, 14:05
                 // shows the "main-pm" text followed by "14 : 05", and 09:30 shows the "main-am"
                 // text followed by "09 : 30".
                 if (Convert.ToInt16(dt.Hour) > 11)
                 {
                     show_time = (this.FindResource("main-pm") as string) + show_time;
                 }
                 else
                 {
                     show_time = (this.FindResource("main-am") as string) + show_time;
                 }



                 Label tmp_Label_tm = new Label { Content = show_time };
                 var bc_tm = new BrushConverter();
                 tmp_Label_tm.Foreground = (Brush)bc_tm.ConvertFrom("#FFA0A0A0");

                 Label tmp_Label_id = new Label{};


                 string nickname_tmp = "";
                 // A nickname longer than 8 characters is shown as its first five characters plus
                 // "...". For example, "abcdefghij" becomes "abcde...".
                 if (id_info["nickname"].Length > 8)
                     nickname_tmp = id_info["nickname"].Substring(0, 5) + "...";
                 else
                     nickname_tmp = id_info["nickname"];

                 tmp_Label_id.Content = nickname_tmp;
                 tmp_Label_id.FontSize = 14;
                 tmp_Label_id.Foreground = (Brush)bc_tm.ConvertFrom("#FF959595");



                 Image img_show = new Image();



                 // The saved JPEG is decoded again through BitmapFromBase64, so the preview shows
                 // the image as it was encoded and sent.
                 System.Drawing.Bitmap sent = solvirio_net.BitmapFromBase64(Convert.ToBase64String(File.ReadAllBytes(temp_jpg)));
                 IntPtr hBitmap = sent.GetHbitmap();
                 BitmapSource src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(sent.Width, sent.Height));
                 DeleteObject(hBitmap);
                 sent.Dispose();


                 // The preview is at most 300 units wide and keeps its ratio; src.Width is a
                 // double, so the division is not integer. For example, 320 by 240 gives 300 by
                 // 225.
                 if (src.Width > 300)
                 {
                     img_show.Width = 300;
                     img_show.Height = (int)(300 / src.Width * src.Height);
                 }
                 else
                 {
                     img_show.Width = src.Width;
                     img_show.Height = src.Height;
                 }

                 img_show.Margin = new Thickness(0, 0, 0, 0);
                 img_show.Source = src;
                 img_show.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                 Border testBorderq3 = new Border();
                 testBorderq3.BorderThickness = new Thickness(2, 2, 2, 2);
                 testBorderq3.BorderBrush = System.Windows.Media.Brushes.Black;
                 testBorderq3.Margin = new Thickness(0, 2, 0, 2);
                 testBorderq3.Child = img_show;
                 testBorderq3.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                 testBorderq3.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;



                 // The row was added above, so Count() - 1 is the new row's index. Column 0 holds
                 // the nickname, column 1 the picture and column 2 the time.
                 Grid.SetRow(tmp_Label_id, grid_tmp.RowDefinitions.Count() - 1);
                 Grid.SetColumn(tmp_Label_id, 0);
                 Grid.SetRow(testBorderq3, grid_tmp.RowDefinitions.Count() - 1);
                 Grid.SetColumn(testBorderq3, 1);
                 Grid.SetRow(tmp_Label_tm, grid_tmp.RowDefinitions.Count() - 1);
                 Grid.SetColumn(tmp_Label_tm, 2);

                 grid_tmp.Children.Add(tmp_Label_id);
                 grid_tmp.Children.Add(testBorderq3);
                 grid_tmp.Children.Add(tmp_Label_tm);

                File.Delete(temp_jpg);

            }
        }

        /// <summary>
        /// Opens the addgroup dialog modally, then reads add_group_check, add_group_svr and
        /// add_group once it closes. The flag is reset afterwards, so a later dialog that is
        /// cancelled does not add the group again.
        /// </summary>
        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            //  addgroup
            addgroup ag_obj = new addgroup { Title = this.FindResource("mainmenu-addgroup") as string };
            ag_obj.ShowDialog();

            if (add_group_check)
                this.add_group_tree_list(add_group_svr,add_group);

            add_group_check = false;
        }


        private void richTextBox2_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void richTextBox2_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void richTextBox2_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        /// <summary>
        /// Return sends the typed text, except with Shift held or when the IME state is DoNotCare;
        /// in those cases the key is left to the box. image13's visibility chooses the mode:
        /// visible means a normal text message, hidden means a geo message at the map centre.
        /// </summary>
        private void richTextBox2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Return is left unhandled so the rich text box receives the key itself.
            if (e.Key == Key.Return && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                return;

            if (e.Key == Key.Return)
            {
                if (InputMethod.Current.ImeState == InputMethodState.DoNotCare)
                    return;


                // Shows the pressed button image, then blocks the UI thread for 200 ms so the
                // change is seen before the send work starts.
                image12.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/OK_click.png"));
                this.image12.Refresh();
                Thread.Sleep(200);

                // The thread does nothing but Dispatcher.Invoke back onto the UI thread, so all of
                // the send logic below runs on the UI thread. It can read richTextBox2 and add to
                // grid_tmp only because of this.
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        DateTime NowTime = DateTime.Now;


                        richTextBox2.SelectAll();
                        string alltext = richTextBox2.Selection.Text.ToString();
                        // Two CR LF pairs; input whose selected text equals this, or is empty, is
                        // not sent as a text message.
                        string endtext = Char.ConvertFromUtf32(13) + Char.ConvertFromUtf32(10) + Char.ConvertFromUtf32(13) + Char.ConvertFromUtf32(10);

                        Debug.Print("x[" + richTextBox2.Selection.Text.ToString() + "]");

                        if (alltext != endtext && alltext != "" && image13.IsVisible)
                        {

                            string text_tmp = "";

                            // Each Paragraph is turned back into message text by deParseChat, and
                            // any other block contributes its plain text. A "\n" is appended after
                            // every block.
                            foreach (var item in richTextBox2.Document.Blocks.ToList())
                            {

                                Paragraph tmp = item as Paragraph;

                                text_tmp = text_tmp + (tmp != null ? this.deParseChat(tmp) : new TextRange(item.ContentStart, item.ContentEnd).Text) + "\n";
                            }

                            // Cuts the final two characters from the joined text, which always
                            // ends with the "\n" added after the last block.
                            text_tmp = text_tmp.Substring(0, text_tmp.Length - 2);


                            string reply_spoke = "";

                            string show_time = string.Format("{0:00}", NowTime.Hour) + " : " + string.Format("{0:00}", NowTime.Minute);

                            if (Convert.ToInt16(NowTime.Hour) > 11)
                            {
                                show_time = (this.FindResource("main-pm") as string) + show_time;
                            }
                            else
                            {
                                show_time = (this.FindResource("main-am") as string) + show_time;
                            }



                            // One Auto-height row is added per message, so each message takes
                            // exactly as much height as its tallest cell.
                            RowDefinition tmpRow_0 = new RowDefinition();
                            tmpRow_0.Height = GridLength.Auto;
                            grid_tmp.RowDefinitions.Add(tmpRow_0);


                            Label tmp_Label_tm = new Label { Content = show_time };



                            var bc_tm = new BrushConverter();
                            tmp_Label_tm.Foreground = (Brush)bc_tm.ConvertFrom("#FFA0A0A0");



                            Label tmp_Label_id = new Label { };
                            tmp_Label_id.FontSize = 14;

                            string nickname_tmp = "";
                            if (id_info["nickname"].Length > 8)
                                nickname_tmp = id_info["nickname"].Substring(0, 5) + "...";
                            else
                                nickname_tmp = id_info["nickname"];


                            tmp_Label_id.Content = nickname_tmp;
                            tmp_Label_id.Foreground = (Brush)bc_tm.ConvertFrom("#FF959595");




                            // The sent text is shown in a read-only, borderless rich text box
                            // whose only block is the result of ParseChat.
                            RichTextBox richTextBox_tmp2 = new RichTextBox();
                            richTextBox_tmp2.Document.Blocks.Clear();
                            richTextBox_tmp2.Document.Blocks.Add(ParseChat(text_tmp));
                            richTextBox_tmp2.BorderThickness = new Thickness(0, 0, 0, 0);
                            richTextBox_tmp2.IsReadOnly = true;
                            richTextBox_tmp2.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            richTextBox_tmp2.Margin = new Thickness(0, 5, 0, 0);




                            Grid.SetRow(tmp_Label_id, grid_tmp.RowDefinitions.Count() - 1);
                            Grid.SetColumn(tmp_Label_id, 0);
                            Grid.SetRow(richTextBox_tmp2, grid_tmp.RowDefinitions.Count() - 1);
                            Grid.SetColumn(richTextBox_tmp2, 1);
                            Grid.SetRow(tmp_Label_tm, grid_tmp.RowDefinitions.Count() - 1);
                            Grid.SetColumn(tmp_Label_tm, 2);

                            grid_tmp.Children.Add(tmp_Label_id);
                            grid_tmp.Children.Add(richTextBox_tmp2);
                            grid_tmp.Children.Add(tmp_Label_tm);


                            // The row is shown, the input is cleared and the view is scrolled
                            // before the network call, so the message appears before the server
                            // answers.
                            tmp_chat_string = "";
                            richTextBox2.Document.Blocks.Clear();

                            SCV.Content = grid_tmp;
                            SCV.ScrollToEnd();
                            
                            // As with pictures, a chat_way other than the two known values leaves
                            // reply_spoke empty, which leads to the kickout below.
                            if(chat_way == "chat") reply_spoke = solvirio_net.msg_send(chat_id, text_tmp);
                            else if (chat_way == "chatroom") reply_spoke = solvirio_net.get_chatroom_speak(chat_server, chat_id, text_tmp);

                            // This branch does not return, but both store calls below also check
                            // for a non-empty reply, so nothing is saved after a kickout.
                            if (reply_spoke == "")
                            {
                                MessageBox.Show(this.FindResource("main-kickout") as string);
                                this.Close();
                            }


                            // Text messages are stored with type "chat" and the server reply as
                            // the last argument.
                            if(chat_way == "chat" && reply_spoke != "")
                                sql_obj.add_new_msg(login_id, chat_id, login_id, text_tmp, "", "", "chat", reply_spoke);

                            if (chat_way == "chatroom" && reply_spoke != "")
                                sql_obj.add_new_msg_group(login_id, chat_id, chat_id, login_id, text_tmp, "", "", "chat", reply_spoke);

                        }



                        // Geo mode: the text is joined and trimmed the same way as in the text
                        // branch above, then sent with the map position instead of being added to
                        // grid_tmp.
                        if (richTextBox2.Selection.Text.ToString() != "" && !image13.IsVisible)
                        {

                            string text_tmp = "";

                            foreach (var item in richTextBox2.Document.Blocks.ToList())
                            {

                                Paragraph tmp = item as Paragraph;

                                text_tmp = text_tmp + (tmp != null ? this.deParseChat(tmp) : new TextRange(item.ContentStart, item.ContentEnd).Text) + "\n";
                            }

                            text_tmp = text_tmp.Substring(0, text_tmp.Length - 2);


                            // The radius comes from the image20 source URI: map_b gives 1500,
                            // map_m gives 1000, and any other image gives 500. It is sent with the
                            // map centre.
                            int radius = 500;

                            if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_b.png")
                            {
                                radius = 1500;
                            }
                            else if (image20.Source.ToString() == "pack://application:,,,/LandeVik;component/Images/map_m.png")
                            {
                                radius = 1000;
                            }
                            else
                            {
                                radius = 500;
                            }


                            // The time window is copied from geomsg_time_start and
                            // geomsg_time_end, which are set elsewhere and cleared after a
                            // successful send.
                            string time_start = geomsg_time_start;
                            string time_end = geomsg_time_end;






                            // A geo message needs a start time. Without one, the user is only
                            // asked to set a time, and the typed text stays.
                            if (geomsg_time_start != "")
                            {  //選時間
                                string reply_spoke = "";

                                // Every chat_way other than "chatroom" uses the one-to-one geo
                                // call. With debug set, the reply is also shown in a message box,
                                // and the assignment inside the argument keeps it in reply_spoke.
                                if (chat_way != "chatroom")
                                {

                                    if (debug)
                                        MessageBox.Show(reply_spoke = solvirio_net.msg_send_loc(chat_id, text_tmp, this.MainMap2.Position.Lat, this.MainMap2.Position.Lng, radius, time_start, time_end));
                                    else
                                        reply_spoke = solvirio_net.msg_send_loc(chat_id, text_tmp, this.MainMap2.Position.Lat, this.MainMap2.Position.Lng, radius, time_start, time_end);
                                }



                                if (chat_way == "chatroom")
                                {
                                    // The room's member list is fetched first. An empty room_type
                                    // is treated as a network failure: the handler returns and the
                                    // typed text is kept.
                                    http_lib.chatroom_who_data who_obj = new http_lib.chatroom_who_data();
                                    who_obj = solvirio_net.get_chatroom_who(chat_server, chat_id);

                                    if (who_obj.room_type == "")
                                    {
                                        MessageBox.Show("sorry! Internet Error!");
                                        return;
                                    }

                                    string send_id_list = "";

                                     
                                    // Every member except the sender is added, each followed by a
                                    // colon. For example, members A, me and B give "A:B:".
                                    foreach (var i in who_obj.room_user_id)
                                    {
                                        if (i != login_id)
                                            send_id_list = send_id_list + i + ":" ;
                                    }

                                    // Drops the trailing colon, so "A:B:" becomes "A:B" (and "" stays "").
                                    string send_id_list2 = send_id_list.TrimEnd(':');

                                    if (debug)
                                        MessageBox.Show(reply_spoke = solvirio_net.msg_send_loc_group(chat_id, send_id_list2, text_tmp, this.MainMap2.Position.Lat, this.MainMap2.Position.Lng, radius, time_start, time_end));
                                    else
                                        reply_spoke = solvirio_net.msg_send_loc_group(chat_id, send_id_list2, text_tmp, this.MainMap2.Position.Lat, this.MainMap2.Position.Lng, radius, time_start, time_end);
                                }


                                // An empty geo reply closes the window, the same way a failed text
                                // or picture send does.
                                if (reply_spoke == "")
                                {
                                    MessageBox.Show(this.FindResource("main-kickout") as string);
                                    this.Close();
                                    return;
                                }

                                // The input is cleared only once the message is sent.
                                tmp_chat_string = "";
                                richTextBox2.Document.Blocks.Clear();
                                MessageBox.Show(this.FindResource("main-geomessageok") as string);

                                // After a successful geo send the time window and set_geomsg are
                                // reset and the pop and textBlock1 elements are hidden, so the
                                // next geo message needs its times chosen again.
                                geomsg_time_start = "";
                                geomsg_time_end = "";
                                set_geomsg = false;
                                this.pop.Visibility = Visibility.Hidden;
                                this.textBlock1.Visibility = Visibility.Hidden;


                            }
                            else
                            {
                                MessageBox.Show(this.FindResource("main-psettime") as string);
                            }

                        }



                    }));
                });

                // Restores the normal button image and waits 300 ms before the thread starts, so
                // the queued send runs after the button image has changed back.
                image12.Source = new BitmapImage(new Uri("pack://application:,,,/LandeVik;component/Images/OK.png"));
                this.image12.Refresh();
                Thread.Sleep(300);
                // A background thread does not keep the process alive if the window closes first.
                thread.IsBackground = true;
                thread.Start();

            }
        }

        /// <summary>
        /// On release of Return, without Shift and when the IME state is neither DoNotCare nor On,
        /// clears the input box.
        /// </summary>
        private void richTextBox2_PreviewKeyUp(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                return;


            if (e.Key == Key.Return)
            {

                if (InputMethod.Current.ImeState == InputMethodState.DoNotCare)
                    return;

                if (InputMethod.Current.ImeState == InputMethodState.On)
                    return;

                this.richTextBox2.Document.Blocks.Clear();

            }
        }



        /// <summary>
        /// Lets the user pick a PNG, JPG or GIF, resizes it through ResizeImage with 128 by 128,
        /// and saves it as temp.jpg in the application base folder. It then uploads the base64 JPEG
        /// with get_renew_picture. Only a non-empty reply updates image1 and image3 and deletes the
        /// temp file.
        /// </summary>
        private void image3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg0 = new Microsoft.Win32.OpenFileDialog();
            dlg0.DefaultExt = ".png;.jpg;.gif";
            dlg0.Filter = "Image Files (*.png, *.jpg ,*.gif)|*.png;*.jpg;*.gif";

            Nullable<bool> result0 = dlg0.ShowDialog();
            if (result0 == true)
            {
                string filename = dlg0.FileName;

                string temp_jpg = AppDomain.CurrentDomain.BaseDirectory + "\\temp.jpg";

                System.Drawing.Bitmap resized = ResizeImage(filename, 128, 128);
                IntPtr hBitmap = resized.GetHbitmap();
                BitmapSource src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(resized.Width, resized.Height));
                // Releases the GDI handle from GetHbitmap once src has been built from it.
                DeleteObject(hBitmap);
                resized.Dispose();

                FileStream stream = new FileStream(temp_jpg, FileMode.Create);
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(src));
                encoder.Save(stream);
                stream.Close();

                string reply = solvirio_net.get_renew_picture(Convert.ToBase64String(File.ReadAllBytes(temp_jpg)));

                if (reply == "")
                {
                    MessageBox.Show("sorry! Internet Error!");
                    return;
                }
                else
                {
                    // Both profile images are given the same BitmapSource that was encoded and
                    // uploaded.
                    this.image1.Source = this.image3.Source = src;

                    File.Delete(temp_jpg);
                    MessageBoxResult result = System.Windows.MessageBox.Show(this.FindResource("main-tab-2-pic-ok") as string);
                }


            }
        }

        private void image3_TouchEnter(object sender, TouchEventArgs e)
        {

        }

        /// <summary>
        /// The cursor override applies to the whole application until the matching MouseLeave sets
        /// it back to null.
        /// </summary>
        private void image3_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;

        }

        private void image3_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void image1_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void image1_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void button3_Click_1(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(this.FindResource("OK") as string);
        }

        /// <summary>
        /// Loads the resource dictionary named by lang plus ".xaml" as a relative component URI.
        /// Any load failure is swallowed and leaves the current language in place. On success it
        /// replaces all merged dictionaries of the window, and later FindResource lookups such as
        /// "main-pm" or "main-kickout" then read the new strings.
        /// </summary>
        public void LoadLanguage()
        {

            ResourceDictionary dict = null;

            try
            {

                dict = System.Windows.Application.LoadComponent(new Uri(lang + ".xaml"
            , UriKind.Relative)) as ResourceDictionary;

            }
            catch
            {
               
            }

            if (dict != null)
            {
                //将选中的资源字典加载到Window.Resources集合中

                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }

                this.Resources.MergedDictionaries.Add(dict);
            }


        }

        private void textBox6_PreviewKeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// SoundPlayer.Play plays without blocking the UI thread. The relative path "sound/s4.wav"
        /// is resolved against the current working directory.
        /// </summary>
        private void button3_Click_2(object sender, RoutedEventArgs e)
        {
            System.Media.SoundPlayer player = new System.Media.SoundPlayer();
            player.SoundLocation = "sound/s4.wav";
            player.Play();

        }




        /// <summary>
        /// Calls beep with 1, which plays the same sound as button3_Click_2.
        /// </summary>
        private void button3_Click_3(object sender, RoutedEventArgs e)
        {
            beep(1);
        }

        /// <summary>
        /// Plays the notice sound, as button3_Click_2 does.
        /// </summary>
        private void beep(int sound)
        {
            System.Media.SoundPlayer player = new System.Media.SoundPlayer();
            player.SoundLocation = "sound/s4.wav";
            player.Play();
        }



        private void image8_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }




    }
}
