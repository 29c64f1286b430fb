using System;
using System.Data;
using System.Windows;

namespace sample_csvDocumenter_menu
{
    /// <summary>
    /// Window4.xaml の相互作用ロジック
    /// </summary>
    public partial class Window4 : Window
    {
        private AlmeTo.eCapture ecap = new AlmeTo.eCapture();
        public string filename;

        public Window4()
        {
            InitializeComponent();
            textBox_id.Focus();
        }

        /// <summary>
        /// Looks the ID and password up in the sheet "ユーザー情報" (ID, パスワード, 名前, 権限); a
        /// matching row opens the menu with that user's values and closes the login.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ecap.readSheet(filename, "ユーザー情報");
            DataTable users = ecap.captureColumn("A", "D", true);
            foreach (DataRow row in users.Rows)
            {
                if (row["ID"].ToString() == textBox_id.Text && row["パスワード"].ToString() == passwordBox.Password)
                {
                    Window1 w = new Window1();
                    w.valuestr_id = row["ID"].ToString();
                    w.valuestr_authority = Convert.ToInt32(row["権限"]);
                    w.valuestr_name = row["名前"].ToString();
                    w.filename = filename;
                    w.make();
                    w.Show();
                    Close();
                    return;
                }
            }
            label_message.Content = "IDまたはパスワードが違います。";
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
