/*
 * A confirmation window for adding the user named in MainWindow.add_user as a contact. The
 * constructor loads the language dictionary and then builds the prompt from two resource strings
 * placed around that name. OK sends the add request and reports the result; only a successful
 * reply sets MainWindow.add_user_check and closes the window. Cancel closes without a request.
 * Both buttons show a pressed template briefly by blocking the UI thread for about 150 ms.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;
using Newtonsoft.Json.Linq;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using GMap.NET.Internals;
namespace LandeVik
{
    /// <summary>
    /// adduser_pop.xaml 的互動邏輯
    /// </summary>
    public partial class adduser_pop : Window
    {
        public adduser_pop()
        {
            InitializeComponent();
            // This must run before the next line, because FindResource throws when a key cannot be
            // found, and the keys come from the merged language dictionary.
            LoadLanguage();
            label1.Content = (this.FindResource("pop-adduser-txt1") as string) + MainWindow.add_user + this.FindResource("pop-adduser-txt2");
           
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // This shows the pressed template, then the normal one, pausing 50 ms and then 100 ms
            // on the UI thread. The network call below starts only after both pauses.
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);

            // The call is made on the UI thread, so the window does not respond until the reply
            // arrives.
            string modify_contact_add=MainWindow.solvirio_net.get_modify_contact_add(MainWindow.add_user);

            // An empty reply counts as a network failure. Otherwise the reply's "err" is "0" only
            // when the contact was added.
            if (modify_contact_add == "")
            {
                MessageBox.Show("sorry! Internet Error!");
            }
            else if (JObject.Parse(modify_contact_add)["err"].ToString() != "0")
            {
                MessageBox.Show((this.FindResource("adduser-add") as string) + MainWindow.add_user + this.FindResource("adduser-err"));
            }
            else
            {
                MessageBox.Show((this.FindResource("pop-adduser-txt3") as string) + MainWindow.add_user + this.FindResource("pop-adduser-txt4"));
                // The flag is set only on this path, so Cancel or a failed add leaves it
                // unchanged.
                MainWindow.add_user_check = true;
                Close();
            }
        }

        /// <summary>
        /// This loads "&lt;lang&gt;.xaml" from the application. Any load error is swallowed, and
        /// the current dictionaries stay in place. On success the new dictionary replaces all
        /// merged dictionaries, not only the last one.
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
        /// Cancel sends no request and leaves MainWindow.add_user_check untouched.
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
    }
}
