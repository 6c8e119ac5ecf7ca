using System;
using System.Windows.Forms;

namespace MappeSismiche
{
    static class Program
    {
        /// <summary>
        /// The parent program passes one argument line: folder|data file|parent program|code.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMappaINGV(args));
        }
    }
}
