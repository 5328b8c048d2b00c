/*
 * A window that shows the details of an unhandled dispatcher exception in a rich text box and lets
 * the user save them to a text file. The constructor appends a fixed instruction line, then the
 * exception's message, stack trace and target site. The save button writes the whole box as plain
 * text through a save dialog and then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using System.IO;

namespace LandeVik
{
    /// <summary>
    /// report.xaml 的互動邏輯
    /// </summary>
    public partial class report : Window
    {
        public report(System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            InitializeComponent();
            LoadLanguage();
            err_report.AppendText("Please send following contents to support@landevik-support.example , you can save them in to error dump text file." + "\n");
            // Only the top-level exception is written; inner exceptions are not included.
            err_report.AppendText("Message:" + "\n" + e.Exception.Message + "\n" + "StackTrace:" + "\n" + e.Exception.StackTrace.ToString() + "\n" + "TargetSite:" + "\n" + e.Exception.TargetSite.ToString());
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void LoadLanguage()
        {
            ResourceDictionary dict = null;
            try
            {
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

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.FileName = "err_dump.txt";
            dlg.Filter = "Text documents (.txt)|*.txt";
            //show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Cancelling the dialog gives false, so nothing is written and the window stays open.
            if (result == true)
            {
                //save
                TextRange textRange = new TextRange(err_report.Document.ContentStart,
                            err_report.Document.ContentEnd);
                // FileMode.Create replaces any existing file with the chosen name.
                FileStream fs = new FileStream(dlg.FileName, FileMode.Create);
                // DataFormats.Text saves the document's text without its formatting.
                textRange.Save(fs, DataFormats.Text);
                fs.Close();
                Close();
            }
            
        }
    }
}
