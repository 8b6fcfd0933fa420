/*
 * The entry point sets Windows Forms rendering defaults, then constructs AutoCheckUpdate. Main
 * starts no message loop itself and returns right after that construction.
 */
using System;
using System.Windows.Forms;
using GarroVan.API;

namespace GarroVan
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点,启动升级检查线程
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new AutoCheckUpdate();
        }
    }
}
