/*
 * Runs as a custom action inside a setup package: on install it launches a separate installer
 * executable from the target folder and turns a nonzero exit code into a setup failure. On
 * uninstall it removes the shared settings file, then the settings folder and its parent. In both
 * methods the base class step runs first, so the standard work comes before the custom work.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Security;

namespace MenuCreaterInstallerClass
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class MenuCreaterSetupInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;

        public MenuCreaterSetupInstaller()
        {
        }

        /// <summary>
        /// インストールを行います
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            // The "dir" parameter is joined to the executable name with no separator added, so it
            // must already end with a backslash.
            base.Install(stateSaver);

            //パラメータからインストール先を取得
            string inst_dir = Context.Parameters["dir"];

            //インストーラを実行する
            using (Process p = System.Diagnostics.Process.Start(inst_dir + "MenuCreaterInstall.exe"))
            {
                //インストーラの終了を待つ
                p.WaitForExit();
                //インストールが成功したか調べる
                if (p.ExitCode == 0)
                {
                    //成功
                }
                else
                {
                    // Throwing InstallException during Install makes setup fail, and the exit code
                    // is added to the message.
                    throw new InstallException("インストール中にエラーが発生しました。0" + p.ExitCode.ToString());
                }
            }
        }

        /// <summary>
        /// アンインストールを行います
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            //設定ファイルの場所のパスを取得します
            string setting_file_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + "alvodor" + "\\" + "MenuCreater" + "\\" + "settings" + "\\" + "MenuCreaterSettings.xml";

            //ファイルの存在を確認
            FileInfo file = new FileInfo(setting_file_path);

            //ファイルを削除する
            if (file.Exists == true)
            {
                // If the file is read-only or locked, it stays in place, and the non-recursive
                // folder deletes below then fail as well.
                try
                {
                    file.Delete();
                }
                catch
                {
                    //削除できない状態にある(読み取り専用、ロック)
                }
            }

            //ディレクトリの存在を確認
            DirectoryInfo dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + "alvodor" + "\\" + "MenuCreater" + "\\" + "settings" + "\\");
            // This outer catch also absorbs failures from reading dir.Parent, so uninstall cleanup
            // never aborts removal.
            try
            {
                //ディレクトリを削除
                DirectoryInfo dir_parent = new DirectoryInfo(dir.Parent.FullName);

                if (dir.Exists == true)
                {
                    try
                    {
                        // Delete() without the recursive flag removes the folder only when it is
                        // empty.
                        dir.Delete();
                    }
                    catch
                    {
                        //ディレクトリが読み取り専用になっている
                        //ディレクトリが削除できない状況にある
                    }
                }
                if (dir_parent.Exists == true)
                {
                    try
                    {
                        // The parent "MenuCreater" folder likewise goes only when empty; "alvodor"
                        // is never removed.
                        dir_parent.Delete();
                    }
                    catch
                    {
                        //ディレクトリが読み取り専用になっている
                        //ディレクトリが削除できない状況にある
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The components container exists only after InitializeComponent has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
