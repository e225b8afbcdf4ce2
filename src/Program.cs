using System;
using System.Windows.Forms;

namespace Firmware_Update_Tool
{
    static class Program
    {
        /// <summary>
        /// Opens Form2 (v3.22); the argument "Form1" opens Form1 (v2.20) instead.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0 && args[0] == "Form1")
            {
                Application.Run(new Form1());
            }
            else
            {
                Application.Run(new Form2());
            }
        }
    }
}
