using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace sample_csvDocumenter_menu
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        private AlmeTo.eCapture ecap = new AlmeTo.eCapture();
        public string valuestr_id;
        public int valuestr_authority;
        public string valuestr_name;
        public string filename;

        public Window1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the sheet "メニュー" (表示名, コマンド, 引数, 入力項目, 権限) and adds one button for
        /// each row whose 権限 is at most the user's authority.
        /// </summary>
        public void make()
        {
            label_name.Content = valuestr_name;
            ecap.readSheet(filename, "メニュー");
            DataTable menu = ecap.captureColumn("A", "E", true);
            foreach (DataRow row in menu.Rows)
            {
                if (Convert.ToInt32(row["権限"]) <= valuestr_authority)
                {
                    Button button = new Button { Content = row["表示名"].ToString(), Tag = row };
                    button.Click += menu_Click;
                    stackPanel_menu.Children.Add(button);
                }
            }
        }

        /// <summary>
        /// When 入力項目 is set, Window2 asks for it and "{0}" in 引数 becomes the text entered;
        /// closed without OK, nothing runs.
        /// </summary>
        private void menu_Click(object sender, RoutedEventArgs e)
        {
            DataRow row = (DataRow)((Button)sender).Tag;
            string arguments = row["引数"].ToString();
            if (row["入力項目"].ToString() != "")
            {
                Window2 w2 = new Window2();
                w2.label_condition.Content = row["入力項目"].ToString();
                w2.ShowDialog();
                if (w2.valuestr == null)
                {
                    return;
                }
                arguments = arguments.Replace("{0}", w2.valuestr);
            }
            Process.Start(row["コマンド"].ToString(), arguments);
        }
    }
}
