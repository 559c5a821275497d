using System;
using System.Windows.Forms;

namespace BeldeNor
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Runs before argument handling, so the registration always points at the executable
            // now running, even if it has moved.
            UrlProtocolGdx();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var form = new Form1();
            if (args != null && args.Length > 0)
            {
                var arg0 = args[0];
                if (arg0.StartsWith("gdx://"))
                {
                    try
                    {
                        Uri uri = new Uri(arg0);
                        form.StartVod(uri, false);
                    }
                    catch (Exception)
                    {
                        // A malformed link is reported here, and the process still exits below.
                        MessageBox.Show("启动参数错误: " + arg0);                        
                    }
                    Application.Exit();
                    return;
                }
            }
            Application.Run(form);
        }
        private static void UrlProtocolGdx(){
            var classes = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Classes", true);
            var regGdx = classes.OpenSubKey("gdx", true);//HKEY_CLASSES_ROOT下面创建gdx
            if (regGdx == null) {
                regGdx = classes.CreateSubKey("gdx");
            }
            regGdx.SetValue("", "启动GYAP教学程序");//设置gdx的名称
            // The presence of this value is what marks the key as a URL protocol to Windows.
            regGdx.SetValue("URL Protocol", Application.ExecutablePath);//设置启动的程序,格式为全路径
            var DefaultIcon = regGdx.OpenSubKey("DefaultIcon", true);
            if (DefaultIcon == null) {
                DefaultIcon = regGdx.CreateSubKey("DefaultIcon");
            }
            // The ",1" suffix selects the icon resource at index 1 inside the executable.
            DefaultIcon.SetValue("", Application.ExecutablePath + ",1");

            DefaultIcon.Close();
            var regshell = regGdx.OpenSubKey("shell", true);
            if (regshell == null) {
                regshell = regGdx.CreateSubKey("shell");
            }
            var regopen = regshell.OpenSubKey("open", true);
            if (regopen == null) {
               regopen= regshell.CreateSubKey("open");
            }
            var regcmd = regopen.OpenSubKey("command", true);
            if (regcmd == null) {
                regcmd = regopen.CreateSubKey("command");
            }
            // The quotes keep paths with spaces intact. Windows replaces %1 with the full link,
            // which Main receives as args[0].
            regcmd.SetValue("", "\""+ Application.ExecutablePath + "\" \"%1\"");

            regcmd.Close();
            regopen.Close();
            regshell.Close();
            regGdx.Close();
            classes.Close();


        }
    }
}
