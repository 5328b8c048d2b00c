/*
 * Sign-up dialog that validates an id, a password, its confirmation and an email as the user
 * types, and enables the submit button only when all of them pass. Each change handler updates its
 * own yes/no indicator image and hint label and records its result in email_ok, password_ok or
 * password_check_ok. It then rechecks the other flags and the id length before enabling button1,
 * and any failing check disables the button at once. Submitting also needs both agreement
 * checkboxes; the fields go through MainWindow.solvirio_net.get_signup, and the err code in the
 * JSON reply selects a localized message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandeVik
{
    /// <summary>
    /// registerid.xaml 的互動邏輯
    /// </summary>
    public partial class registerid : Window
    {
        public registerid()
        {
            InitializeComponent();
            LoadLanguage();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Closes at once, without the pressed-template flash that button2_Click_1 shows.
            Close();

        }

        private void link(object sender, RoutedEventArgs e)
        {

        }





        /// <summary>
        /// email_ok, password_ok and password_check_ok keep each field's last verdict. A handler
        /// sees only its own field change, yet it needs all of them to decide on button1. The id
        /// length has no flag and is read live from textBox1.
        /// </summary>
        private bool email_ok = false;

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {

            string email = textBox2.Text;
            bool IsEmail = Regex.IsMatch(email,
            @"^(?(\"")(\"".+?\""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))" +
            @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");

            if (IsEmail == true)
            {
                label9.Content = "";

                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_yes.png");
                bi3.EndInit();
                image4.Source = bi3;
                email_ok = true;
                // Enabling needs all three flags and an id of at least 6 characters. When any of
                // them is missing, this branch leaves button1 as it is.
                if (password_ok == true && password_check_ok == true)
                {
                    if (textBox1.Text.Length >= 6)
                    {
                        button1.IsEnabled = true;
                    }

                }
            }
            else
            {
                label9.Content = FindResource("registerid-mailerr") as string;

                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_no.png");
                bi3.EndInit();
                image4.Source = bi3;
                email_ok = false;
                button1.IsEnabled = false;
            }

        }
        private bool password_ok = false;
        private bool password_check_ok = false;
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {

            // A password under 6 characters also voids the confirmation: both indicators switch to
            // btn_no and password_check_ok is cleared.
            if (passwordBox.Password.Length < 6)
            {
                label7.Content = FindResource("registerid-char6") as string;
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_no.png");
                bi3.EndInit();
                image2.Source = bi3;
                password_ok = false;
                password_check_ok = false;
                button1.IsEnabled = false;
                label8.Content = FindResource("registerid-pserr") as string;
                image3.Source = bi3;
            }
            else
            {
                label7.Content = "";


                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_yes.png");
                bi3.EndInit();
                image2.Source = bi3;
                password_ok = true;

                // Editing the first box rechecks the match, so changing the password after
                // confirming it turns password_check_ok back to false.
                if (passwordBox.Password == passwordBox1.Password)
                {
                    image3.Source = bi3;
                    label8.Content = FindResource("registerid-psok") as string;
                    password_check_ok = true;
                }
                else
                {
                    button1.IsEnabled = false;
                    password_check_ok = false;
                    label8.Content = FindResource("registerid-pserr") as string;
                }


                if (password_check_ok == true && email_ok == true)
                {
                    if (textBox1.Text.Length >= 6)
                    {
                        button1.IsEnabled = true;
                    }
                }


            }


        }

        private void passwordBox1_PasswordChanged(object sender, RoutedEventArgs e)
        {

            // The confirmation passes only when the first password has at least 6 characters and
            // both boxes are equal. For example, "abc123" typed twice passes, while "abc" typed
            // twice fails on length.
            if (passwordBox.Password.Length >= 6 && passwordBox.Password == passwordBox1.Password)
            {
                label8.Content = FindResource("registerid-psok") as string;
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_yes.png");
                bi3.EndInit();
                image3.Source = bi3;
                password_check_ok = true;
                if (password_ok == true && email_ok == true)
                {
                    if (textBox1.Text.Length >= 6)
                    {
                        button1.IsEnabled = true;
                    }
                }
            }
            else
            {
                label8.Content = FindResource("registerid-pserr") as string;
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_no.png");
                bi3.EndInit();
                image3.Source = bi3;
                password_check_ok = false;
                button1.IsEnabled = false;
            }

        }

        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void button2_Click_1(object sender, RoutedEventArgs e)
        {
            // Holds the pressed template for 100 ms, restores it, waits another 100 ms and then
            // closes; Thread.Sleep pauses this handler for both delays.
            button2.Template = FindResource("GlassButton_click") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);
            button2.Template = FindResource("GlassButton") as ControlTemplate;
            button2.Refresh();
            Thread.Sleep(100);
            Close();
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {

            // An id shorter than 6 characters disables button1 whatever the other flags say. A
            // long enough id enables the button only together with password_check_ok and email_ok.
            if (textBox1.Text.Length < 6)
            {
                label10.Content = FindResource("registerid-char6") as string;
                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_no.png");
                bi3.EndInit();
                image1.Source = bi3;
                button1.IsEnabled = false;
            }
            else
            {
                label10.Content = "";

                BitmapImage bi3 = new BitmapImage();
                bi3.BeginInit();
                bi3.UriSource = new Uri("pack://application:,,,/Images/btn_yes.png");
                bi3.EndInit();
                image1.Source = bi3;


                if (password_check_ok == true && email_ok == true)
                {
                    if (textBox1.Text.Length >= 6)
                    {
                        button1.IsEnabled = true;
                    }
                }


            }

        }

        /// <summary>
        /// No body; the agreement checkboxes are read only when button1 is clicked.
        /// </summary>
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {


            // Flashes the pressed template for 50 ms, then waits 100 ms before running the checks.
            button1.Template = FindResource("GlassButton_click") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(50);
            button1.Template = FindResource("GlassButton") as ControlTemplate;
            button1.Refresh();
            Thread.Sleep(100);
            // IsChecked is a nullable bool, so both false and the indeterminate null block
            // submission. The first unchecked box shows its own message and ends the click.
            if (checkBox1.IsChecked == false || checkBox1.IsChecked == null)
            {
                MessageBox.Show(FindResource("registerid-agprv-nd") as string);
                return;
            }
            if (checkBox2.IsChecked == false || checkBox2.IsChecked == null)
            {
                MessageBox.Show(FindResource("registerid-agreead-nd") as string);
                return;
            }

            // Sends the id, the password and the email, with five empty strings for the remaining
            // parameters. An empty reply is reported as a network failure.
            string reply = MainWindow.solvirio_net.get_signup(textBox1.Text, passwordBox.Password, textBox2.Text, "", "", "", "", "");

            if (reply == "")
            {
                MessageBox.Show("sorry! Internet Error!");
            }
            else
            {
                JObject jsonData = JObject.Parse(reply);

                JToken err;
                jsonData.TryGetValue("err", out err);

                // err "0" shows a success message and closes the dialog. "-9" means the email is
                // taken and "-2" means the id is taken; both keep the window open for editing. Any
                // other err value shows no message.
                if (err.ToString() == "0")
                {
                    MessageBox.Show(FindResource("registerid-regsucces") as string);
                    Close();

                }
                else if (err.ToString() == "-9")
                {
                    MessageBox.Show(FindResource("registerid-mailused") as string);
                }
                else if (err.ToString() == "-2")
                {
                    MessageBox.Show(FindResource("registerid-idused") as string);
                }



            }
        }

        private void link()
        {

        }

        private void xxxxx(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Hands a fixed privacy-page address to Process.Start, which opens it with the system's
        /// default handler for web addresses.
        /// </summary>
        private void hyperlink3_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://privacy-site.example/privacy.html");

        }

        private void passwordBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Runs on every key press in the password box. The shared Caps Lock warning (tip and
            // rectangle1) shows only while the key state equals Toggled exactly, and it is hidden
            // otherwise.
            if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.CapsLock) == System.Windows.Input.KeyStates.Toggled)
            {

                tip.Visibility = Visibility.Visible;
                rectangle1.Visibility = Visibility.Visible;
            }
            else
            {
                tip.Visibility = Visibility.Hidden;
                rectangle1.Visibility = Visibility.Hidden;
            }

        }

        private void passwordBox1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Applies the same Caps Lock check to the confirmation box, so both boxes drive the
            // one warning.
            if (System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.CapsLock) == System.Windows.Input.KeyStates.Toggled)
            {

                tip.Visibility = Visibility.Visible;
                rectangle1.Visibility = Visibility.Visible;
            }
            else
            {
                tip.Visibility = Visibility.Hidden;
                rectangle1.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Loads &lt;MainWindow.lang&gt;.xaml. On success it replaces every merged dictionary; if
        /// loading throws, the window keeps its current ones. Keys such as registerid-mailerr are
        /// looked up in whatever dictionary results.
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
