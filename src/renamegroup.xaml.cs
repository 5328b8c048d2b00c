/*
 * Dialog that renames a group chat identified by MainWindow.rename_group_svr and rename_group_id,
 * both of which must be set before construction. The constructor fetches the room with
 * get_chatroom_who to show its current name. Confirming sends get_chatroom_rename with the text
 * box value and sets MainWindow.rename_group_check to true on a reply whose "err" is "0". Cancel
 * sets that flag to false.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// Interaction logic for renamegroup.xaml
    /// </summary>
    public partial class renamegroup : Window
    {
        /// <summary>
        /// Replaced in the constructor by the server's answer; only room_name is read, for the
        /// prompt.
        /// </summary>
        LIB_HTTP.http_lib.chatroom_who_data room = new LIB_HTTP.http_lib.chatroom_who_data();

        public renamegroup()
        {
            InitializeComponent();
            LoadLanguage();
            // Runs after LoadLanguage and before the label is built, so the prompt pairs the
            // room's current name with strings in the chosen language.
            room = MainWindow.solvirio_net.get_chatroom_who(MainWindow.rename_group_svr, MainWindow.rename_group_id);
            label1.Content = (this.FindResource("renamegroup-txt1") as string) + room.room_name + this.FindResource("renamegroup-txt2");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);

            // An empty name is rejected here without any request, and the dialog stays open.
            if (textBox1.Text == "")
            {
                MessageBox.Show(this.FindResource("renamegroup-txt3") as string);
            }
            else
            {
                string reply = MainWindow.solvirio_net.get_chatroom_rename(MainWindow.rename_group_svr, MainWindow.rename_group_id, textBox1.Text);
                // An empty reply or a nonzero "err" means the room kept its name, and the dialog
                // stays open.
                if (reply == "" || JObject.Parse(reply)["err"].ToString() != "0")
                {
                    MessageBox.Show("sorry! Internet Error!");
                    return;
                }

                MessageBox.Show((this.FindResource("renamegroup-txt4") as string) + textBox1.Text + this.FindResource("renamegroup-txt5"));
                MainWindow.rename_group_check = true;

                Close();
            }
        }

        /// <summary>
        /// A dictionary that fails to load is ignored; one that loads replaces all merged
        /// dictionaries.
        /// </summary>
        public void LoadLanguage()
        {
            ResourceDictionary langRd = null;

            try
            {
                langRd = Application.LoadComponent(new Uri(MainWindow.lang + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch { }

            if (langRd != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }

                this.Resources.MergedDictionaries.Add(langRd);
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            button2.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(50);
            button2.Template = this.FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);

            // Cancel clears the flag explicitly, so a true value left by an earlier rename does
            // not carry over into a cancelled one.
            MainWindow.rename_group_check = false;
            
            Close();
        }
    }
}
