/*
 * Popup picker that lays out 130 emoticon images from the emo_new resource folder in a 13-column
 * grid. A click on an icon reports its code to MainWindow.set_choose and then closes the popup.
 * The constructor builds every Image at runtime from table_emo, one entry per index, and gives
 * each one a click handler bound to its own code. The window also closes itself when it loses
 * activation without a pick, so clicking elsewhere dismisses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LandeVik
{
    /// <summary>
    /// emotion_1.xaml 的互動邏輯
    /// </summary>
    public partial class emotion_1 : Window
    {

        /// <summary>
        /// picked marks that an icon was chosen, so Deactivated does not close a window that is already
        /// closing.
        /// </summary>
        bool picked = false;
        string choosex = "";
        /// <summary>
        /// Holds 130 codes, one for each icon the constructor builds. Each code forms the file name
        /// eicon_&lt;code&gt;.png and is the value passed on when that icon is clicked. The array
        /// and the loop bound of 130 must change together.
        /// </summary>
        private string[] table_emo = { "01000", "01001", "01002", "01003", "01004", "01005", "01006", "01007", "01008", "01009", "01010", "01011", "01012", "01013", "01014", "01015", "01016", "01017", "01018", "01019", "01020", "01021", "01022", "01023", "01024", "01025", "01026", "01027", "01028", "01029", "01030", "01031", "02000", "02001", "02002", "02003", "02004", "02005", "03000", "03001", "03002", "04000", "04001", "04002", "04003", "04004", "04005", "04006", "05000", "05001", "05002", "05003", "05004", "06000", "06001", "06002", "06003", "06004", "06005", "06006", "06007", "06008", "06009", "06010", "06011", "06012", "06013", "06014", "06015", "06016", "06017", "06018", "06019", "06020", "06021", "06022", "06023", "07000", "07001", "08000", "08001", "08002", "08003", "08004", "08005", "08006", "08007", "08008", "09000", "09001", "09002", "10000", "10001", "10002", "10003", "10004", "10005", "10006", "10007", "10008", "10009", "10010", "11000", "11001", "11002", "11003", "11004", "11005", "11006", "11007", "11008", "11009", "12000", "13000", "13001", "13002", "13003", "13004", "13005", "14000", "14001", "14002", "14003", "14004", "14005", "14006", "14007", "14008", "14009", "14010" };

        public emotion_1()
        {
            InitializeComponent();
            int i = 1;
            int lx = 0;
            int ly = 0;

            // Index i runs from 1 to 130 and reads table_emo[i - 1]; lx and ly are the top-left
            // margin of the next icon inside emo.
            while (i <= 130)
            {

                Image iM = new Image();



                // Declared inside the loop so each lambda captures its own code. Capturing i
                // instead would leave every handler reading 131 after the loop ends.
                string tmp = table_emo[i - 1];

                iM.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/LandeVik;component/emo_new/eicon_" + tmp + ".png"));
                iM.Width = 24;
                iM.Height = 24;
                iM.MouseLeftButtonDown += (a, b) =>
                {
                    this.emotion(tmp);

                };


                iM.HorizontalAlignment = HorizontalAlignment.Left;
                iM.VerticalAlignment = VerticalAlignment.Top;
                iM.Margin = new Thickness(lx, ly, 0, 0);

                // Icons are 24 px on a 25 px pitch, and the row wraps after every 13th icon. Icon
                // 13 sits at x=300; then lx resets and ly becomes 25, so icon 14 starts at (0,
                // 25). The 130 icons fill exactly 10 rows.
                lx += 25;
                if (i % 13 == 0)
                {
                    lx = 0;
                    ly += 25;
                }
                this.emo.Children.Add(iM);

                i++;
            }

        }

        /// <summary>
        /// Reports the code through MainWindow.set_choose first, then sets picked before calling
        /// Close.
        /// </summary>
        private void emotion(string a)
        {
            MainWindow.set_choose(a);
            choosex = a;

            picked = true;
            this.Close();
        }

        private void emo_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Window_LostTouchCapture(object sender, TouchEventArgs e)
        {

        }

        private void Window_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closes the popup when another window is activated without a pick, so it behaves like a
        /// dropdown.
        /// </summary>
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            if (picked == false)
                this.Close();
        }

        private void Window_DragLeave(object sender, DragEventArgs e)
        {

        }

        private void Window_Closed(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Writes the code straight into MainWindow.choose instead of going through set_choose, and
        /// clears choosex.
        /// </summary>
        public void store_choice(string tmp)
        {
            MainWindow.choose = tmp;
            choosex = "";
        }
    }
}
