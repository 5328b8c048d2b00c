/*
 * A dialog that asks the server to start a password reset for an account and e-mail pair. The
 * constructor loads the language dictionary named by MainWindow.lang. The send button passes both
 * text boxes to MainWindow.solvirio_net.get_resetpwd and reads the "err" field of the JSON reply,
 * closing the window only on success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// forget_ps.xaml 的互動邏輯
    /// </summary>
    public partial class forget_ps : Window
    {
        public forget_ps()
        {
            InitializeComponent();
            LoadLanguage();
		}


        private void button2_Click(object sender, RoutedEventArgs e)
        {
             // Shows the pressed template for about 50 ms and then the normal one for 100 ms, with
             // Refresh after each swap, so the click is visible before the window closes. Both
             // sleeps run on the UI thread.
             button2.Template = this.FindResource("GlassButton_click") as ControlTemplate;
             button2.Refresh();
             System.Threading.Thread.Sleep(50);
             button2.Template = this.FindResource("GlassButton") as ControlTemplate;
             button2.Refresh();
             System.Threading.Thread.Sleep(100);
             Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            System.Threading.Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            System.Threading.Thread.Sleep(100);

            // An empty reply counts as a network failure and returns before parsing, because
            // JObject.Parse cannot parse an empty string.
            String reply = MainWindow.solvirio_net.get_resetpwd(textBox1.Text, textBox2.Text);

            if (reply == "") { MessageBox.Show("sorry! Internet Error!"); return; }
            JObject reply_json = JObject.Parse(reply);
            JToken err;

            reply_json.TryGetValue("err", out err);

            // Only the string "0" counts as success. Any other err value shows the same
            // account-or-e-mail error and keeps the dialog open for another try.
            if (err.ToString() == "0")
            {
                MessageBox.Show("請稍等一會後去收信件以重置密碼");
                this.Close();
            }
            else
                MessageBox.Show("帳號或是電子信箱有誤");


        }

        public void LoadLanguage()
        {
            ResourceDictionary language_resource = null;
            try
            {
                // If the dictionary is missing or fails to load, the exception is swallowed and
                // the current resources stay. A loaded dictionary replaces all merged
                // dictionaries, so only one language is active.
                language_resource = Application.LoadComponent(new Uri(MainWindow.lang + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch { }

            if (language_resource != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }
                this.Resources.MergedDictionaries.Add(language_resource);
            }

        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void button2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
        }

        private void button2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

    }
}
