/*
 * WPF window code-behind whose constructor only builds the XAML-declared interface.
 */
using System.Windows;
using System.Windows.Controls;

namespace sample_csvDocumenter_menu
{
    /// <summary>
    /// Window5.xaml の相互作用ロジック
    /// </summary>
    public partial class Window5 : Window
    {
        public Window5()
        {
            // Without this call the markup's controls never exist.
            InitializeComponent();
        }
    }
}
