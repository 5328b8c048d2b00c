/*
 * A login window that restores remembered credentials from MainWindow.sql_obj settings and sends
 * them to MainWindow.solvirio_net.get_id_login, storing the result in MainWindow.id_info. While
 * the request runs, the form is swapped for a busy view, and the form comes back on failure. On
 * success, the window saves the remember and auto-login choices and records MainWindow.login_id,
 * then clears MainWindow.mframe.Continue and sets MainWindow._waitHandle1. Closing the window sets
 * MainWindow.close_all before clearing the same frame. The three check boxes are kept consistent
 * so that auto-login implies both remember boxes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GifImageLib;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// login_win.xaml 的互動邏輯
    /// </summary>
    public partial class login_win : Window
    {
        public static DispatcherFrame f2;
        private static bool save_id = false;//是否需要儲存帳號
        public static bool first_time = false;

        private static GifImage gif = new GifImage();


        public login_win()
        {
            InitializeComponent();
            LoadLanguage();
            // The welcome font size is read from the language dictionary as a string, so
            // LoadLanguage must run before this line.
            label3.FontSize = Convert.ToInt16(FindResource("login_win-welcome-size") as string);


            if (MainWindow.sql_obj.get_setup("save_id") == "1")
                save_id = true;

            // The saved id and the saved password are both restored only when save_id is "1". An
            // empty stored value leaves its box unchecked.
            if (save_id == true && MainWindow.sql_obj.get_setup("s_id") != "")
            {
                textBox1.Text = MainWindow.sql_obj.get_setup("s_id");
                checkBox1.IsChecked = true;
            }
            if (save_id == true && MainWindow.sql_obj.get_setup("s_ps") != "")
            {
                passwordBox1.Password = MainWindow.sql_obj.get_setup("s_ps");
                checkBox2.IsChecked = true;
            }
            // Auto-login shows as checked only when both remember boxes ended up checked. A stored
            // auto_login of "1" with no saved password leaves it off.
            if (MainWindow.sql_obj.get_setup("auto_login") == "1" && checkBox1.IsChecked == true && checkBox2.IsChecked == true)
                checkBox3.IsChecked = true;
        }

        public void check_login()
        {
            // Calls the click handler with a null sender and null args, which the handler never
            // reads, so auto-login follows the same path as a manual login.
            if (MainWindow.sql_obj.get_setup("auto_login") == "1")
                button1_Click(null, null);
        }
        /// <summary>
        /// Hides every form control and shows label4 and gif_login. Both layer_mode_login and
        /// Window_IsVisibleChanged undo exactly this set, so any control added here must be added
        /// there too.
        /// </summary>
        public void layer_mode_ani()
        {

            textBox1.Visibility = System.Windows.Visibility.Hidden;          
            passwordBox1.Visibility = System.Windows.Visibility.Hidden;
            checkBox1.Visibility = System.Windows.Visibility.Hidden;
            checkBox2.Visibility = System.Windows.Visibility.Hidden;
            checkBox3.Visibility = System.Windows.Visibility.Hidden;
            label1.Visibility = System.Windows.Visibility.Hidden; 
            label2.Visibility = System.Windows.Visibility.Hidden;
            label3.Visibility = System.Windows.Visibility.Hidden;
            button1.Visibility = System.Windows.Visibility.Hidden;
            h2.Visibility = System.Windows.Visibility.Hidden;
            h3.Visibility = System.Windows.Visibility.Hidden;
            h5.Visibility = System.Windows.Visibility.Hidden;
            label5.Visibility = System.Windows.Visibility.Hidden;
            label6.Visibility = System.Windows.Visibility.Hidden;
            label7.Visibility = System.Windows.Visibility.Hidden;
            image1.Visibility = System.Windows.Visibility.Hidden;
          
            label4.Visibility = System.Windows.Visibility.Visible;
            gif_login.Visibility = System.Windows.Visibility.Visible;
        }
        
        private void layer_mode_login()
        {
            
            textBox1.Visibility = System.Windows.Visibility.Visible;
            passwordBox1.Visibility = System.Windows.Visibility.Visible;
            checkBox1.Visibility = System.Windows.Visibility.Visible;
            checkBox2.Visibility = System.Windows.Visibility.Visible;
            checkBox3.Visibility = System.Windows.Visibility.Visible;
            label1.Visibility = System.Windows.Visibility.Visible;
            label2.Visibility = System.Windows.Visibility.Visible;
            label3.Visibility = System.Windows.Visibility.Visible;
            button1.Visibility = System.Windows.Visibility.Visible;
            h2.Visibility = System.Windows.Visibility.Visible;
            h3.Visibility = System.Windows.Visibility.Visible;
            h5.Visibility = System.Windows.Visibility.Visible;
            label5.Visibility = System.Windows.Visibility.Visible;
            label6.Visibility = System.Windows.Visibility.Visible;
            label7.Visibility = System.Windows.Visibility.Visible;
            image1.Visibility = System.Windows.Visibility.Visible;
         
            label4.Visibility = System.Windows.Visibility.Hidden;
            gif_login.Visibility = System.Windows.Visibility.Hidden;

        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            button1.Template = this.FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            System.Threading.Thread.Sleep(50);
            button1.Template = this.FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            System.Threading.Thread.Sleep(50);

            // Queues the layer switch at Background priority and pushes a nested frame. The nested
            // loop runs until the callback clears Continue, so layout and render work is processed
            // and the busy view is drawn before the blocking login call.
            DispatcherFrame frame1 = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new SendOrPostCallback(delegate(object arg)
                    {
                        layer_mode_ani();
                        var f = arg as DispatcherFrame;
                        f.Continue = false;
                    }), frame1);
            Dispatcher.PushFrame(frame1);

             DispatcherFrame frame2= new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object arg)
                {
                    // The login call runs synchronously inside the second nested frame, so
                    // PushFrame returns only after id_info has been assigned.
                    MainWindow.id_info = MainWindow.solvirio_net.get_id_login(textBox1.Text.ToLower(), passwordBox1.Password);

                    var f = arg as DispatcherFrame;
                    f.Continue = false;
                }), frame2);
        Dispatcher.PushFrame(frame2);

            // An empty id_info means no usable reply. The form is restored so the user can retry.
            if (MainWindow.id_info.Count == 0) { MessageBox.Show("sorry! Internet Error!"); layer_mode_login(); return; }

            Debug.Print("end_login");

         

            if (MainWindow.id_info["err"] == "0")
            {
                // login_id is taken from the box before the box may be cleared below, when the id
                // is not remembered.
                MainWindow.login_id = textBox1.Text.ToLower();

                if (checkBox1.IsChecked == true)
                {
                    MainWindow.sql_obj.write_setup("save_id", "1");
                    MainWindow.sql_obj.write_setup("s_id", textBox1.Text);
                }
                else
                {
                    // An unchecked box overwrites the stored value with an empty string and clears
                    // the field, so the next start restores nothing.
                    MainWindow.sql_obj.write_setup("save_id", "0");
                    MainWindow.sql_obj.write_setup("s_id", "");
                    textBox1.Text = "";
                }

                if (checkBox2.IsChecked == true)
                {
                    MainWindow.sql_obj.write_setup("save_ps", "1");
                    MainWindow.sql_obj.write_setup("s_ps", passwordBox1.Password);
                }
                else
                {
                    MainWindow.sql_obj.write_setup("save_ps", "0");
                    MainWindow.sql_obj.write_setup("s_ps", "");
                    passwordBox1.Password = "";
                }

                if (checkBox3.IsChecked == true)
                {
                    MainWindow.sql_obj.write_setup("auto_login", "1");
                }
                else
                {
                    MainWindow.sql_obj.write_setup("auto_login", "0");
                }

                Debug.Print("end_write_db");

                // The frame is ended and the wait handle set only on success, after every setting
                // and login_id have been written.
                MainWindow.mframe.Continue = false;
				MainWindow._waitHandle1.Set();
            }
            else
            {
                MessageBox.Show(FindResource("login_win-idpserr") as string);
                layer_mode_login();
            }

            Debug.Print("end_fr");

        }




        private void Window_Closed(object sender, EventArgs e)
        {
            // close_all is already true when the frame ends here. The success path clears the same
            // frame without setting close_all.
            MainWindow.close_all = true;
            MainWindow.mframe.Continue = false;
        }

        private void h4_Click(object sender, RoutedEventArgs e)
        {
          // The forgot-password, resend and register dialogs are all modal, take their titles from
          // the language dictionary, and block this window until they close.
          forget_ps fp = new forget_ps();
          fp.Title = FindResource("login_win-forgetps") as string;
          fp.ShowDialog();
        }

        private void hyperlink3_Click(object sender, RoutedEventArgs e)
        {
            resend rs = new resend();
            rs.Title = FindResource("login_win-resend") as string;
            rs.ShowDialog();
            
        }

        private void hyperlink5_Click(object sender, RoutedEventArgs e)
        {
			registerid ri = new registerid();
			ri.Title = FindResource("login_win-noid") as string;
			ri.ShowDialog();
        }






        /// <summary>
        /// Together with checkBox2_Unchecked and checkBox3_Checked, this enforces the rule that
        /// auto-login needs both remember boxes.
        /// </summary>
        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {
            checkBox2.IsChecked = false;
            checkBox3.IsChecked = false;
        }

        private void passwordBox1_KeyDown(object sender, KeyEventArgs e)
        {

            // KeyStates is a flag set, so Toggled is masked out. With Caps Lock held and on, the
            // states are Down|Toggled (1|2=3), and 3 & 2 = 2 still shows the tip.
            if((Keyboard.GetKeyStates(Key.CapsLock) & KeyStates.Toggled) == KeyStates.Toggled)
            {
                tip.Visibility =Visibility.Visible;
                rectangle1.Visibility = Visibility.Visible;
            }
            else
            {
                tip.Visibility =Visibility.Hidden;
                rectangle1.Visibility = Visibility.Hidden;
            }

        }

        private void passwordBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
        }

        public void LoadLanguage()
        {
            ResourceDictionary language_resource = null;
            // The tag is lowercased, so zh-TW becomes zh-tw. Any other tag, such as zh-hk or
            // fr-fr, falls back to en-us.xaml.
            string culture = CultureInfo.CurrentCulture.IetfLanguageTag.ToLower();
            if (culture != "zh-tw" && culture != "zh-cn") culture = "en-us";

            try
            {
                language_resource = Application.LoadComponent(new Uri(culture + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
            }

            if (language_resource != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }
                this.Resources.MergedDictionaries.Add(language_resource);
            }

        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Activated(object sender, EventArgs e)
        {
        
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            

        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every visibility change, including hiding. Only when MainWindow.relogin is
            // set does it restore the form layer, and it clears the flag so the restore happens
            // once.
            if (MainWindow.relogin == true)
            {
                textBox1.Visibility = Visibility.Visible;
                passwordBox1.Visibility = Visibility.Visible;
                checkBox1.Visibility = Visibility.Visible;
                checkBox2.Visibility = Visibility.Visible;
                checkBox3.Visibility = Visibility.Visible;
                label1.Visibility = Visibility.Visible;
                label2.Visibility = Visibility.Visible;
                label3.Visibility = Visibility.Visible;
                button1.Visibility = Visibility.Visible;
                h2.Visibility = Visibility.Visible;
                h3.Visibility = Visibility.Visible;
                h5.Visibility = Visibility.Visible;
                label5.Visibility = Visibility.Visible;
                label6.Visibility = Visibility.Visible;
                label7.Visibility = Visibility.Visible;
                image1.Visibility = Visibility.Visible;
                label4.Visibility = Visibility.Hidden;
                gif_login.Visibility = Visibility.Hidden;
                MainWindow.relogin = false;
            }
        }

        private void checkBox2_Unchecked(object sender, RoutedEventArgs e)
        {
            // Without a remembered password, auto-login cannot stay on.
            checkBox3.IsChecked = false;
        }

        private void checkBox3_Checked(object sender, RoutedEventArgs e)
        {
            // Checking auto-login forces both remember boxes on, because auto-login replays the
            // saved id and password.
            checkBox1.IsChecked = true;
            checkBox2.IsChecked = true;
        }

     

       

    }
}
