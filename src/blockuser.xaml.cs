/*
 * A window for choosing one of the user's contacts and blocking it. The constructor fills ban_user
 * from the contact list's blocked users, and active_user from its active users minus those already
 * blocked. Pressing Enter in textBox1 or clicking image1 searches active_user for names that
 * contain the typed text and lists the matches in listBox1. button1 asks for confirmation on the
 * selected name and sends the block request. On success it stores the name in
 * MainWindow.close_user, sets MainWindow.close_user_check and closes. The two search handlers
 * repeat the same logic, so a change to one must be copied to the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Collections;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using GMap.NET.Internals;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
namespace LandeVik
{
    /// <summary>
    /// blockuser.xaml 的互動邏輯
    /// </summary>
    public partial class blockuser : Window
    {
        public blockuser()
        {
            InitializeComponent();

            LoadLanguage();

            listBox1.FontSize = 16;

            // get_list_contact is called once for each loop, so the blocked and active lists come
            // from two separate requests.
            foreach (JToken user in MainWindow.solvirio_net.get_list_contact().block_user)
            {
                // ban_user must be complete before the next loop, because that loop uses it to
                // filter.
                ban_user.Add(user.ToString());
            }

            foreach (JToken user in MainWindow.solvirio_net.get_list_contact().active_user)
            {
                // A name that is both active and blocked is kept out of active_user, so the search
                // never offers it. For example, if "amy" is in both lists, a search for "am" does
                // not show her.
                if(!ban_user.Contains(user.ToString()))
                active_user.Add(user.ToString());
            }
        }

        /// <summary>
        /// These are the only names the search looks through. The list is filled only in the
        /// constructor. Field initializers run before the constructor body, so the list already
        /// exists when the constructor adds to it.
        /// </summary>
        System.Collections.Generic.List<string> active_user = new System.Collections.Generic.List<string>();
        /// <summary>
        /// This list is used only to filter active_user during construction.
        /// </summary>
        System.Collections.Generic.List<string> ban_user = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Clearing listBox1 while an item is selected raises this with a null SelectedItem, which
        /// leaves textBox1 and the typed search text as they are.
        /// </summary>
        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox1.SelectedItem != null)
                textBox1.Text = (string)listBox1.SelectedItem;
        }

        /// <summary>
        /// Closing here sends no request and leaves MainWindow.close_user and close_user_check as
        /// they were.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            button2.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(50);
            button2.Template = this.FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);

            Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);

            // Only the list selection is used here; text typed into textBox1 is ignored, and
            // with nothing selected the button does nothing.
            string selectuser = (string)listBox1.SelectedItem;
            if (selectuser == null) return;
            // The dialog has Yes and No buttons, with a title taken from "blockuser-check". Any
            // answer other than Yes, including closing the dialog, does nothing.
            MessageBoxResult answer = MessageBox.Show((this.FindResource("blockuser-txt1") as string) + selectuser + this.FindResource("blockuser-txt2"), this.FindResource("blockuser-check") as string, MessageBoxButton.YesNo);

            if (answer == MessageBoxResult.Yes)
            {
                // The block request is sent only after the user answers Yes. An empty reply, or
                // one whose "err" is not "0", is treated as a failure.
                string blockswitch = MainWindow.solvirio_net.get_blockswitch(selectuser);

                // The || stops evaluation after an empty reply, so JObject.Parse never sees an
                // empty string.
                if (blockswitch == "" || JObject.Parse(blockswitch)["err"].ToString() != "0")
                {
                    // A server error code produces the same message as an empty reply.
                    MessageBox.Show("sorry! Internet Error!");
                }
                else
                {
                    MessageBox.Show((this.FindResource("blockuser-ok") as string) + selectuser + " !");
                    // Both values are set together, and only after a successful reply, before the
                    // window closes.
                    MainWindow.close_user_check = true;
                    MainWindow.close_user = selectuser;
                    Close();
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// This is the same loader used by the other windows. A missing or unreadable
        /// "&lt;lang&gt;.xaml" is ignored and the current resources are kept.
        /// </summary>
        public void LoadLanguage()  //切換語言核心Function
        {//載入語言 // Load language
            ResourceDictionary dict = null;
            try
            {
                dict =
                    Application.LoadComponent(new Uri(MainWindow.lang + ".xaml", UriKind.Relative))
                    as ResourceDictionary;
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

        /// <summary>
        /// Releasing any key restores the normal search image, undoing the pressed image set on
        /// Enter.
        /// </summary>
        private void textBox1_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
        }

        private void textBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search; all other keys reach the text box unchanged.
            if (e.Key != Key.Return) return;
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search_click.png"));
            image1.Refresh();
            Thread.Sleep(150);
            // With empty text the image is reset before the "main-pky" message, so it does not
            // stay pressed behind the dialog.
            if (textBox1.Text == "")
            {
                image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
                image1.Refresh();
                Thread.Sleep(150);
                MessageBox.Show(this.FindResource("main-pky") as string);
            }
            else
            {
                // Old results are cleared first, so a search with no matches leaves an empty list
                // and shows no message.
                listBox1.Items.Clear();
                // Regex.Escape makes the typed text match literally, so this is a case-sensitive
                // substring test. For example, "an" matches "anna" and "dan", and "a.b" matches
                // only names containing "a.b".
                Regex regex = new Regex(Regex.Escape(textBox1.Text));

                // Matches are added in active_user order. Blocked names cannot appear because they
                // were filtered out in the constructor.
                foreach (string user in active_user)
                {
                    Match match = regex.Match(user);
                    if (match.Success)
                    {

                        listBox1.Items.Add(user);
                    }
                }
            }
        }

        /// <summary>
        /// Releasing the mouse restores the normal image set before the search ran.
        /// </summary>
        private void image1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
        }

        /// <summary>
        /// This is the same search as the Enter path, started by pressing the mouse on the search
        /// image.
        /// </summary>
        private void image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search_click.png"));
            image1.Refresh();
            Thread.Sleep(150);
            if (textBox1.Text == "")
            {
                image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/LandeVik;component/Images/bnt_search.png"));
                image1.Refresh();
                Thread.Sleep(150);
                MessageBox.Show(this.FindResource("main-pky") as string);
            }
            else
            {
                listBox1.Items.Clear();
                Regex regex = new Regex(Regex.Escape(textBox1.Text));

                foreach (string user in active_user)
                {
                    Match match = regex.Match(user);
                    if (match.Success)
                    {

                        listBox1.Items.Add(user);
                    }
                }
            }
        }
    }
}
