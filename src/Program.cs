using System;
using System.IO;
using System.Windows.Forms;

namespace locationAlarm
{
    /// <summary>
    /// Starts the program: loads the language file, opens the main window and follows the GPS
    /// until the window is closed.
    /// </summary>
    static class Program
    {
        public static String lng = "english";   // Language whose texts loadXML reads
        public static loadXML xml;
        public static mainForm m;
        public static GpsConnector gps;
        // Beside the exe
        public static String languageFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "language.xml");

        [STAThread]
        static void Main()
        {
            xml = new loadXML(languageFile);
            m = new mainForm();
            gps = new GpsConnector();
            gps.startGps();
            Application.Run(m);
            gps.stopGps();
        }
    }
}
