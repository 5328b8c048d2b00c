/*
 * A dialog window that loads the language dictionary named by MainWindow.lang into its own
 * resources, closes from its button, and hands hyperlink targets to the operating system, showing
 * a localized message when that launch throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Diagnostics;

namespace LandeVik
{
    /// <summary>
    /// aboutgeome.xaml 的互動邏輯
    /// </summary>
    public partial class aboutgeome : Window
    {
        public aboutgeome()
        {
            InitializeComponent();
            LoadLanguage();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void LoadLanguage()
        {
            ResourceDictionary dict = null;
            try
            {
                // The dictionary is found as a relative component named MainWindow.lang plus
                // ".xaml"; any load failure is swallowed, and the window then keeps the resources
                // it already has.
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

        private void hyperlink2_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Hyperlink hyperlink = (Hyperlink)sender;
            string navigateUri = hyperlink.NavigateUri.ToString();
            try
            {
                // Starting the link's URI opens whatever program the system has registered for it.
                Process.Start(new ProcessStartInfo(navigateUri));
            }
            catch
            {
                MessageBox.Show(FindResource("aboutgeome-nomailso") as string);
            }
            e.Handled = true;
        }
    }
}
