/*
 * A window for picking the start date and time of a geo message. Six combo boxes hold the year
 * (index 0 is 2011), month, day, AM/PM, the hour within the half-day, and the minute. The
 * constructor preselects either the current time or the start saved by the last OK. OK builds a
 * start string and an end string four hours later and writes them, with their parts, into
 * MainWindow fields. It then sets MainWindow.set_geomsg and closes. Cancel closes without changing
 * anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using GMap.NET.Internals;
namespace LandeVik
{
    /// <summary>
    /// clock.xaml 的互動邏輯
    /// </summary>
    public partial class clock : Window
    {
        public clock()
        {
            InitializeComponent();
            LoadLanguage();

            // An empty saved year means no start has been chosen yet, so the current local time is
            // shown instead.
            if (MainWindow.geomsg_time_start_year == "")
            {
                DateTime date_start = DateTime.Now;
                // Day and month indexes are zero-based; for example, day 31 selects index 30 and
                // March selects index 2.
                comboBox3.SelectedIndex = date_start.Day-1;
                comboBox2.SelectedIndex = date_start.Month - 1;
                // The year index counts from 2011; for example, 2015 selects index 4.
                comboBox1.SelectedIndex = date_start.Year-2011;

                // Hours 12 to 23 select PM with index hour-12; for example, 15 becomes PM 03.
                // Hours 0 to 11 select AM with index hour.
                if (date_start.Hour > 11)
                {
                  comboBox4.SelectedIndex = 1;
                  comboBox5.SelectedIndex = date_start.Hour - 12;
                }
                else
                {
                  comboBox4.SelectedIndex = 0;
                  comboBox5.SelectedIndex = date_start.Hour;
                }

                // The minute index equals the minute, 0 to 59.
                comboBox6.SelectedIndex = date_start.Minute;

            }
            else
            {
                // Shows the start time saved by the last OK.
                DateTime date_start = new DateTime(int.Parse(MainWindow.geomsg_time_start_year), int.Parse(MainWindow.geomsg_time_start_month), int.Parse(MainWindow.geomsg_time_start_day), int.Parse(MainWindow.geomsg_time_start_hour), int.Parse(MainWindow.geomsg_time_start_min), 0);
                // The saved hour is in 24-hour form (written by OK), so it is split into AM/PM the
                // same way as the current time.
                comboBox3.SelectedIndex = date_start.Day - 1;
                comboBox2.SelectedIndex = date_start.Month - 1;
                comboBox1.SelectedIndex = date_start.Year - 2011;

                if (date_start.Hour > 11)
                {
                    comboBox4.SelectedIndex = 1;
                    comboBox5.SelectedIndex = date_start.Hour - 12;
                }
                else
                {
                    comboBox4.SelectedIndex = 0;
                    comboBox5.SelectedIndex = date_start.Hour;
                }

                comboBox6.SelectedIndex = date_start.Minute;
            }
        }

        /// <summary>
        /// Cancel leaves every geomsg field and set_geomsg unchanged.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// If "&lt;lang&gt;.xaml" cannot be loaded, the error is swallowed and the current
        /// resources are kept.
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

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // This turns the 12-hour choice into 24-hour form; for example, PM with index 3
            // becomes 15.
            int selected_hour=0;
            if (comboBox4.SelectedIndex == 0)
                selected_hour = comboBox5.SelectedIndex;
            else
                selected_hour = comboBox5.SelectedIndex+12;

            // A day past the end of the month (for example 02-30) is taken as the month's last day.
            comboBox3.SelectedIndex = Math.Min(comboBox3.SelectedIndex, DateTime.DaysInMonth(comboBox1.SelectedIndex + 2011, comboBox2.SelectedIndex + 1) - 1);

            // The hour is written without padding (9, not 09), and the seconds are fixed at 30.
            // The other parts use the combo items' own text. Three spaces separate the date from
            // the time, and " +8" ends the string.
            string start_time = (comboBox1.SelectedItem as ComboBoxItem).Content.ToString() + "-" + (comboBox2.SelectedItem as ComboBoxItem).Content.ToString() + "-" + (comboBox3.SelectedItem as ComboBoxItem).Content.ToString()+"   "+selected_hour.ToString()+":"+(comboBox6.SelectedItem as ComboBoxItem).Content.ToString()+":30 +8";

            // The end time is the start plus 4 hours and rolls over into the next day, month or
            // year. For example, 2015-12-31 22:05:30 becomes 2016-01-01 02:05:30.
            DateTime time = new DateTime(comboBox1.SelectedIndex + 2011, comboBox2.SelectedIndex + 1, comboBox3.SelectedIndex + 1, selected_hour, comboBox6.SelectedIndex, 30).AddHours(4);

            // Unlike the start, the date parts here are unpadded while the time parts have two
            // digits; for example, 2016-1-1   02:05:30 +8.
            string end_time = time.Year + "-" + time.Month + "-" + time.Day + "   " + String.Format("{0:00}", time.Hour) + ":" + String.Format("{0:00}", time.Minute) + ":" + String.Format("{0:00}", time.Second) + " +8";

            MainWindow.geomsg_time_start = start_time;
            MainWindow.geomsg_time_end = end_time;

            // The end parts are stored with two digits. No end year is stored, even when the four
            // hours cross into a new year.
            MainWindow.geomsg_time_end_month = String.Format("{0:00}", time.Month);
            MainWindow.geomsg_time_end_day = String.Format("{0:00}", time.Day);
            MainWindow.geomsg_time_end_hour = String.Format("{0:00}", time.Hour);
            MainWindow.geomsg_time_end_min = String.Format("{0:00}", time.Minute);

            // These are parsed back with int.Parse the next time the window opens, so they must
            // remain plain numbers. The hour is stored in 24-hour form.
            MainWindow.geomsg_time_start_year = (comboBox1.SelectedItem as ComboBoxItem).Content.ToString();
            MainWindow.geomsg_time_start_month = (comboBox2.SelectedItem as ComboBoxItem).Content.ToString();
            MainWindow.geomsg_time_start_day = (comboBox3.SelectedItem as ComboBoxItem).Content.ToString();
            MainWindow.geomsg_time_start_hour = selected_hour.ToString();
            MainWindow.geomsg_time_start_min = (comboBox6.SelectedItem as ComboBoxItem).Content.ToString();

            // This flag is set only here, after all the time fields have been written.
            MainWindow.set_geomsg = true;
            Close();
        }
    }
}
