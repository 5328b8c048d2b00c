/*
 * A confirmation window for leaving a chat room. MainWindow.exit_group_svr and exit_group_id must
 * be set before the window is created, because the constructor uses them to fetch the room and
 * show its name. Confirming asks the server to quit that room and sets MainWindow.exit_group_check
 * only when the code is "0". Cancelling sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using static LIB_HTTP.http_lib;

namespace LandeVik
{
    /// <summary>
    /// exitgroup.xaml 的互動邏輯
    /// </summary>
    public partial class exitgroup : Window
    {
        /// <summary>
        /// This first instance is replaced by the server's reply in the constructor; room_name is
        /// read again for the success message.
        /// </summary>
        chatroom_who_data room = new chatroom_who_data();

        public exitgroup()
        {
            InitializeComponent();
            LoadLanguage();
            room = MainWindow.solvirio_net.get_chatroom_who(MainWindow.exit_group_svr, MainWindow.exit_group_id);
            label1.Content = (FindResource("exitgroup-txt1") as string) + room.room_name + FindResource("exitgroup-txt2");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);
            // The same static server and room id as in the constructor are used, so changing them
            // while the window is open would quit a room other than the one named.
            string ret_code = MainWindow.solvirio_net.get_chatroom_quit(MainWindow.exit_group_svr, MainWindow.exit_group_id);                       
            // A return code other than "0" (empty when the request failed) means the group was not
            // left. The window stays open and exit_group_check is left unchanged.
            if (ret_code != "0")
            {
                MessageBox.Show("sorry! Internet Error!");
            }
            else
            {
                // Only an "err" of 0 marks the group as left.
                MainWindow.exit_group_check = true;
                MessageBox.Show((FindResource("exitgroup-txt3") as string) + room.room_name + FindResource("exitgroup-txt4"));
                Close();
            }
        }

        public void LoadLanguage()
        {
            ResourceDictionary dict = null;
            try
            {
                dict = Application.LoadComponent(new Uri(MainWindow.lang + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {

            }
            if (dict != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }
                this.Resources.MergedDictionaries.Add(dict);
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            button2.Template = FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(50);
            button2.Template = FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);
            // Cancel always writes false, while a failed quit leaves whatever value was there
            // before.
            MainWindow.exit_group_check = false;
            Close();
        }
    }
}
