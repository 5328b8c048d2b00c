/*
 * A window for removing a contact. The constructor copies the active_user list from
 * MainWindow.solvirio_net. Pressing Return or clicking the search image filters that list by the
 * typed text into listBox1. After a confirmation, the server is asked to delete the selected
 * contact. On success the name goes into MainWindow.del_user and del_user_check is set before the
 * window closes, so other code can read the outcome. The glass buttons and the search image flash
 * a pressed look by swapping a template or bitmap, calling Refresh and sleeping on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// deluser.xaml 的互動邏輯
    /// </summary>
    public partial class deluser : Window
    {
        /// <summary>
        /// Contact names are copied once here; every search runs against this copy, not a fresh
        /// server list.
        /// </summary>
        List<string> active_user = new List<string>();

        public deluser()
        {
            InitializeComponent();
            LoadLanguage();
            this.listBox1.FontSize = 14;
            // get_list_contact is called only here, so the contact request happens while the
            // window is being built.
            foreach (JToken up in MainWindow.solvirio_net.get_list_contact().active_user)
            {
                active_user.Add(up.ToString());
            }
        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the list for a new search deselects with a null item; the typed text stays.
            if (listBox1.SelectedItem != null)
                textBox1.Text = (string)listBox1.SelectedItem;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Each swap is followed by Refresh and a sleep, so the pressed look lasts about 50 ms
            // and the window is blocked about 150 ms before it closes.
            button2.Template = FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(50);
            button2.Template = FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);
            // Cancelling never touches del_user_check or del_user.
            Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);
            // The contact removed is the list selection, not the text typed in the search box.
            // With nothing selected the button does nothing.
            string user = (string)listBox1.SelectedItem;
            if (user == null) return;

            // The question is built from two localized fragments, deluser-txt1 and deluser-txt2,
            // placed around the contact name.
            MessageBoxResult result = 
            MessageBox.Show((FindResource("deluser-txt1") as string) + user + FindResource("deluser-txt2"), FindResource("deluser-check") as string, MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // The call returns a string, so the dialog waits here until the server reply
                // arrives.
                string reply = MainWindow.solvirio_net.get_modify_contact_del(user);
                // An empty reply, or one whose "err" is not "0", is treated as a failure and
                // the dialog stays open.
                if(reply == "" || JObject.Parse(reply)["err"].ToString() != "0")
                {
                    MessageBox.Show("sorry! Internet Error!");
                } else {
                    MessageBox.Show(FindResource("deluser-ok") as string + user + " !");
                    // Both fields are static on MainWindow, so they stay set after this window
                    // closes.
                    MainWindow.del_user_check = true;
                    MainWindow.del_user = user; 
                    Close();
                }
            }
        }

        private void textBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Return shows the pressed search image for 150 ms; the normal image comes back in
                // PreviewKeyUp, or at once if the box is empty.
                image1.Source = new BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search_click.png", UriKind.Absolute));
                image1.Refresh();
                Thread.Sleep(150);
                if(textBox1.Text == "")
                {
                    image1.Source = new BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png", UriKind.Absolute));
                    image1.Refresh();
                    Thread.Sleep(150);
                    // With empty search text, the localized main-pky prompt is shown and the
                    // current list is left as it is.
                    MessageBox.Show(FindResource("main-pky") as string);
                } else {
                    // Clearing first means a search with no hits leaves the list blank rather than
                    // showing earlier results.
                    listBox1.Items.Clear();
                    // Escaping makes the search text a literal, case-sensitive substring that may
                    // match anywhere in a name, so "ab" finds "cab". The same filter runs on the
                    // search image click, and both copies must stay in step.
                    Regex reg = new Regex(Regex.Escape(textBox1.Text));
                    // Hits keep the order of active_user; for example, with text "ab" against
                    // "xab", "Abc" and "cab", the list shows "xab" and "cab" but not "Abc".
                    foreach (string user in active_user)
                    {
                        Match match = reg.Match(user);
                        if (match.Success)
                        {
                            listBox1.Items.Add(user);
                        }
                    }
                }
            }
        }

        private void textBox1_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Any key release restores the normal search image, not only Return.
            image1.Source = new BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png", UriKind.Absolute));
        }

        public void LoadLanguage()
        {
            ResourceDictionary dict = null;
            try
            {
                // A load failure is ignored, and any dictionaries merged earlier stay in place.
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

        private void image1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            image1.Source = new BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png", UriKind.Absolute));
        }

        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press runs the same search as Return, and the normal image is restored when
            // the button is released.
            image1.Source = new BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search_click.png", UriKind.Absolute));
            image1.Refresh();
            Thread.Sleep(150);
            if (textBox1.Text == "")
            {
                image1.Source = new BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png", UriKind.Absolute));
                image1.Refresh();
                Thread.Sleep(150);
                MessageBox.Show(FindResource("main-pky") as string);
            }
            else
            {
                listBox1.Items.Clear();
                Regex reg = new Regex(Regex.Escape(textBox1.Text));
                foreach (string user in active_user)
                {
                    Match match = reg.Match(user);
                    if (match.Success)
                    {
                        listBox1.Items.Add(user);
                    }
                }
            }
        }
    }
}
