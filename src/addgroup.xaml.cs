/*
 * Builds a dialog that creates a group chat from a typed name and a set of checked contacts. The
 * constructor loads the language strings, then fills a grid with one check box per active contact
 * from MainWindow.solvirio_net. Confirming checks the name and the selection, creates the room,
 * invites each checked contact, and passes the room's id and server back through static MainWindow
 * fields with add_group_check set to true. Cancel only closes.
 */
using System;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json.Linq;
using LIB_HTTP;
using GMap.NET.MapProviders;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace LandeVik
{
    /// <summary>
    /// Interaction logic for addgroup.xaml
    /// </summary>
    public partial class addgroup : Window
    {
        /// <summary>
        /// Holds only the contact check boxes, all in one grid cell; the confirm handler reads back
        /// their checked state and their Content as the names to invite.
        /// </summary>
        Grid contact_boxes = new Grid();
       /// <summary>
       /// Top margin for the next check box, raised by 30 per contact, so the first three sit at 0,
       /// 30 and 60 and stack instead of overlapping in the shared cell.
       /// </summary>
       int y = 0;

        public addgroup()
        {
            InitializeComponent();
            LoadLanguage();

            foreach (JToken kk in MainWindow.solvirio_net.get_list_contact().active_user)
            {
                CheckBox kk2 = new CheckBox();
                kk2.Content = kk.ToString();
                kk2.FontSize = 14;
                kk2.FontWeight = FontWeights.Bold;
                kk2.Margin = new Thickness(5, y, 0, 0);
                y += 30;

                contact_boxes.Children.Add(kk2);
            }
            scrollViewer1.Content = contact_boxes;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Shows the pressed template for 50 ms, restores the normal one and waits 100 ms more
            // before closing, all on the UI thread.
            button2.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(50);
            button2.Template = this.FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);
            Close();
        }


        /// <summary>
        /// Loads the dictionary named by MainWindow.lang plus ".xaml"; if loading throws or gives
        /// no dictionary, the current resources stay as they are, otherwise it replaces every
        /// merged dictionary.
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

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);
            if (textBox1.Text != ""){
                
                bool has_user = false;
                foreach (CheckBox jj in contact_boxes.Children)
                {

                    if (jj.IsChecked == true)
                    {
                        has_user = true;
                    }
                }

                // This check runs before the room is created, so when no contact is selected
                // nothing is sent to the server.
                if (!has_user)
                {
                    MessageBox.Show(this.FindResource("addgroup-lestone") as string);
                    return;
                }

                LIB_HTTP.http_lib.list_room room = MainWindow.solvirio_net.get_chatroom_add_n(textBox1.Text);

                // An empty room_id means creation failed; no invites go out and the window stays
                // open.
                if (room.room_id == "")
                {
                    MessageBox.Show("sorry! Internet Error!");
                    return;
                }

                foreach (CheckBox jj in contact_boxes.Children)
                {

                    if (jj.IsChecked == true)
                    {
                        string invite_reply = MainWindow.solvirio_net.get_chatroom_invite(jj.Content.ToString(), room.room_svr, room.room_id);
                        // A contact whose invite reply is empty is skipped; the success message
                        // below is shown whatever the invite replies were.
                        if (invite_reply == "")
                        {
                            continue;
                        }
                        has_user = true;
                    }
                }
                MessageBox.Show((this.FindResource("addgroup-txt1") as string) + textBox1.Text + this.FindResource("addgroup-txt2"));
                // Static fields on MainWindow carry the new room out of this window; they are set
                // only on this success path.
                MainWindow.add_group_check = true;
                MainWindow.add_group = room.room_id;
                MainWindow.add_group_svr = room.room_svr;

                Close();
            }
            else
            {
                MessageBox.Show(((this.FindResource("addgroup-name") as string) + "!"));
            }
        }
    }
}
