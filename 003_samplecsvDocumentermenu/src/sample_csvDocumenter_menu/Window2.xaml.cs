/*
 * Dialog that focuses textBox_condition when created; OK stores the box's text in valuestr and
 * closes, while Cancel closes and leaves valuestr as it was, null unless a caller set it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;

namespace sample_csvDocumenter_menu
{
    /// <summary>
    /// Window2.xaml の相互作用ロジック
    /// </summary>
    public partial class Window2 : Window
    {
        public Window2()
        {
            InitializeComponent();
            textBox_condition.Focus();
        }

        public string valuestr { get; set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            valuestr = textBox_condition.Text;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
