/*
 * Takes the workbook path from the single command-line argument or a default name and reads a
 * fixed sheet with eCapture. Success opens Window4; false or an exception, such as an absent
 * sheet, opens Window1 with preset values, the exception path showing Window5 meanwhile.
 */
using System;
using System.Windows;

namespace sample_csvDocumenter_menu
{
	public partial class App : Application
	{
		private AlmeTo.eCapture ecap = new AlmeTo.eCapture();
		public string filename { get; set; }

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			try
			{
				string[] args = Environment.GetCommandLineArgs();
				// args[0] is the program path, so length 2 means one user argument.
				if (args.Length == 2)
				{
					filename = args[1];
				}
				else
				{
					filename = "メニュー定義.xlsx";
				}

				//ss-ウィンドウ生成
				if (!(ecap.readSheet(filename, "ユーザー情報")))
				{
					Window1 w = new Window1();
					w.valuestr_id = "65536";
					w.valuestr_authority = 65536;
					w.valuestr_name = "";
					w.filename = filename;
					w.make();
					w.Show();
				}
				else
				{
					new Window4 { filename = filename }.Show();
				}
			}
			catch (Exception) {
				Window5 w5 = new Window5();
				w5.Show();

				Window1 w = new Window1();
				w.valuestr_id = "65536";
				w.valuestr_authority = 65536;
				w.valuestr_name = "";
				w.filename = filename;
				w.make();
				w.Show();
                w5.Close();
			}

		}
	}
}
