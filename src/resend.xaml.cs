/*
 * A window that sends the two text box values to the resend request and reports the result. An
 * empty reply shows a network error. An "err" of "0" shows success and closes, "-3" shows the
 * "resend-reau" message, and any other value shows "resend-err". On every failure the window stays
 * open, so the user can edit the fields and try again. Cancel closes without a request. Both
 * buttons flash a pressed template by blocking the UI thread for about 150 ms.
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
    /// resend.xaml 的互動邏輯
    /// </summary>
    public partial class resend : Window
    {
        public resend()
        {
            InitializeComponent();
            LoadLanguage();
        }

        /// <summary>
        /// This closes without sending a request.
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

            // Both text box values are sent exactly as typed, even when empty. The call runs on
            // the UI thread.
            string reply = MainWindow.solvirio_net.get_resend(textBox1.Text, textBox2.Text);

            if (reply == "")
            {
                MessageBox.Show("sorry! Internet Error!");
            }
            else
            {
                JObject reply_json = JObject.Parse(reply);
                JToken err;
                reply_json.TryGetValue("err", out err);//取出Json狀態值

                // The "err" value is compared as text, so "0" and "-3" must match the reply
                // exactly.
                if (err.ToString() == "0")
                {
                    MessageBox.Show(this.FindResource("resend-ok") as string);
                    Close();
                }
                else if (err.ToString() == "-3")
                {
                    MessageBox.Show(this.FindResource("resend-reau") as string);
                }
                else
                {
                    MessageBox.Show(this.FindResource("resend-err") as string);
                }
            }
        }

        /// <summary>
        /// A load failure is swallowed and the existing dictionaries stay. On success the loaded
        /// dictionary replaces all merged dictionaries.
        /// </summary>
        public void LoadLanguage()  //切換語言核心Function
        {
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
    }
}
