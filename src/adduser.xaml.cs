/*
 * Dialog that asks the server to add a contact by the typed name and passes the outcome back
 * through static fields on MainWindow. The constructor loads the language dictionary so that later
 * FindResource calls return localized message strings. The Add button sends the lowercased name
 * and reads an err code and a nested result from the JSON reply. On success it stores the name in
 * MainWindow.add_user and sets add_user_check before closing; the other button only closes.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Threading;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Data.SQLite;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace LandeVik
{
    /// <summary>
    /// adduser.xaml 的互動邏輯
    /// </summary>
    public partial class adduser : Window
    {
        public adduser()
        {
            InitializeComponent();
            LoadLanguage();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Swaps in the pressed template and holds it for 50 ms, restores the normal one, then
            // waits 100 ms more before closing; Thread.Sleep pauses the handler itself during both
            // delays.
            button2.Template = FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(50);
            button2.Template = FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);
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

            string result = "";

            // An empty reply is the only case reported as a network failure. The name is
            // lowercased for the request and for the stored value, but the messages below echo the
            // text as typed.
            string reply = MainWindow.solvirio_net.get_modify_contact_add(textBox1.Text.ToLower());

            if (reply == "")
            {
                MessageBox.Show("sorry! Internet Error!");
            }
            else
            {

                // Expected shape, e.g. {"err":"0","result_json":"[{\"result\":\"1\"}]"}: the text
                // of result_json is parsed again as an array, and result is read from its first
                // element. result stays empty unless err is "0", so success needs both err "0" and
                // result "1".
                JObject json = JObject.Parse(reply);
                JToken value;
                json.TryGetValue("err", out value);
                string err = value.ToString();
                if (err == "0")
                {
                    json.TryGetValue("result_json", out value);
                    JArray results = JArray.Parse(value.ToString());

                    json = JObject.Parse(results[0].ToString());
                    json.TryGetValue("result", out value);
                    result = value.ToString();
                }
                if (err == "0" && result == "1")
                {

                    MessageBox.Show((FindResource("adduser-add") as string) + textBox1.Text + FindResource("adduser-finish"));
                    // MainWindow reads these statics after the dialog closes; add_user holds the
                    // lowercased name.
                    MainWindow.add_user_check = true;
                    MainWindow.add_user = textBox1.Text.ToLower();
                    Close();

                }
                else
                {

                    MessageBox.Show((FindResource("adduser-add") as string) + textBox1.Text + FindResource("adduser-err"));
            }

        }
        }

        /// <summary>
        /// Loads &lt;MainWindow.lang&gt;.xaml as a ResourceDictionary. If loading throws or gives
        /// another type, the window keeps its current dictionaries. On success every merged
        /// dictionary is replaced, so only the chosen language's strings remain.
        /// </summary>
        public void LoadLanguage()
        {

            ResourceDictionary langRd = null;

            try
            {
                langRd = Application.LoadComponent(new Uri(MainWindow.lang + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
            }


            if (langRd != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }

                this.Resources.MergedDictionaries.Add(langRd);
            }


        }

    }
}
