/*
 * Hooks into installer-framework setup: Install runs CsvDocumenterInstall.exe from the folder
 * passed as the "dir" context parameter, waits for it to exit, and turns a nonzero exit code into
 * an InstallException so the framework rolls back; Uninstall removes the application's folder
 * under common application data.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace CsvDocumenterInstallerClass
{
    [RunInstaller(true)]
    public class ExternalSetupInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// The "dir" value is prefixed directly to the file name, so it must end with a path
        /// separator, e.g. "C:\Apps\" yields "C:\Apps\CsvDocumenterInstall.exe".
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            // コマンドライン引数を取得する
            string targetdir = Context.Parameters["dir"];

            // インストーラプログラムを実行開始する
            using (Process proc = System.Diagnostics.Process.Start(
                targetdir + "CsvDocumenterInstall.exe")) {
                //プロセスが終了するまで待機する
                proc.WaitForExit();
                //プロセスの終了コードを調べる
                if(proc.ExitCode == 0) {
                    // Exit code 0 is the only value treated as success.
                    ; //成功したときの処理
                } else {
                    //インストールに失敗したら、例外を発生させてロールバック開始する
                    throw new InstallException(
                        "インストール中にエラーが発生しました。0" + proc.ExitCode);
                }
            }
        }
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + @"\alvodor\CsvDocumenter");
            if(dir.Exists) {
                try {
                    // Deletes recursively; any failure is swallowed so uninstalling still
                    // completes.
                    dir.Delete(true);
                } catch {
                }
            }
        }

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Stays null unless InitializeComponent runs; Dispose releases it only when set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
