/*
 * Starts the program on a single-threaded apartment thread: enables visual styles and GDI text
 * rendering, turns on DevExpress form skins with the extra skins registered and "DevExpress Style"
 * selected, then runs the ShareLINK form until it closes.
 */
using System;
using System.Windows.Forms;

namespace ShareLINK
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
       [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            DevExpress.Skins.SkinManager.EnableFormSkins();
            DevExpress.UserSkins.BonusSkins.Register();
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("DevExpress Style");

            Application.Run(new ShareLINK());

        }
    }
}
