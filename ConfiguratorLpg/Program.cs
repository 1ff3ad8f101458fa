/*
 * Runs the main form's message loop on an STA thread until that form closes.
 */
using System;
using System.Windows.Forms;

namespace ConfiguratorLpg
{
    static class Program
    {
        /// <summary>
        /// Точка входа приложения
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new FrmMain());
        }
    }
}
