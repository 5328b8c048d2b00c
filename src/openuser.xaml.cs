/*
 * Confirmation dialog for the contact named in MainWindow.open_user, which has to be set before
 * the window is built because the constructor puts it in the label. Confirming sends the same
 * get_blockswitch request that the closeuser dialog sends, here for open_user. Only a reply whose
 * "err" is "0" sets MainWindow.open_user_check to true and closes the window, while cancel just
 * closes.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// Interaction logic for openuser.xaml
    /// </summary>
    public partial class openuser : Window
    {
        public openuser()
        {
            InitializeComponent();
            // Runs before the label is built so that its FindResource lookups see the chosen
            // language.
            LoadLanguage();
            label1.Content = (this.FindResource("openuser-txt1") as string) + MainWindow.open_user + this.FindResource("openuser-txt2");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Shows the pressed template for 50 ms, restores the normal one, then waits 100 ms
            // before calling the server.
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);

            // An empty reply, or one whose "err" is not "0", counts as a failed request: the flag is
            // not set and the window stays open for another try.
            string reply = MainWindow.solvirio_net.get_blockswitch(MainWindow.open_user);
            if (reply == "" || JObject.Parse(reply)["err"].ToString() != "0") MessageBox.Show("sorry! Internet Error!");
            else
            {
                MessageBox.Show((this.FindResource("openuser-txt3") as string) + MainWindow.open_user + this.FindResource("openuser-txt4"));
                MainWindow.open_user_check = true;
                Close();
            }
        }

        /// <summary>
        /// A load that throws is ignored and the existing resources remain; a loaded dictionary
        /// replaces all merged ones.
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
            // Cancel leaves open_user_check as it was, unlike the rename dialog, whose cancel
            // clears its flag.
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
