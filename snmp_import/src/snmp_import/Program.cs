using System;
using System.Windows.Forms;

namespace snmp_import
{
    static class Program
    {
        /// <summary>
        /// The command line; the first argument is the command file.
        /// </summary>
        public static string[] Args;

        [STAThread]
        static void Main(string[] args)
        {
            Args = args;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
