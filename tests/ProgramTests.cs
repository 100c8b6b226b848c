/*
 * These tests run the whole program against the stub GPS. start writes the given fixes to a
 * temporary feed file and points GPS_FEED at it. It then builds the language file, the window and
 * the GpsConnector in the order Main uses. pumpUntil runs the message loop so that the stub's
 * timer ticks deliver device state and fixes. label reads the window's labels by their dock style,
 * and Dispose stops the GPS and frees the window after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace locationAlarm
{
    // Program's fields are shared, so every test stays in this one class and none runs in parallel.
    public class ProgramTests : IDisposable
    {
        String feedFile = Path.Combine(Path.GetTempPath(), "locationAlarm.feed.txt");

        // Joins the objects as Program.Main does, with the stand-in playing the given fixes
        void start(params String[] fixes)
        {
            File.WriteAllLines(feedFile, fixes);
            Environment.SetEnvironmentVariable("GPS_FEED", feedFile);
            Program.lng = "english";
            Program.xml = new loadXML(Program.languageFile);
            Program.m = new mainForm();
            // Reading Handle creates the window's handle even though the form is never shown.
            IntPtr handle = Program.m.Handle;
            Program.gps = new GpsConnector();
            Program.gps.startGps();
        }

        static void pumpUntil(Func<bool> done)
        {
            // The timers tick only while messages are pumped, so DoEvents is needed. After five
            // seconds the final assert fails the test instead of letting it hang.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        static String label(DockStyle dock)
        {
            // Fill is the position label and Bottom is the message panel. First throws if no
            // control has that dock.
            return Program.m.Controls.Cast<Control>().First(c => c.Dock == dock).Text;
        }

        public void Dispose()
        {
            // The language test never calls start, so these fields may still be null.
            Program.gps?.stopGps();
            Program.m?.Dispose();
        }

        [Fact]
        public void languageFileGivesTheTextsOfTheLanguageItWasLoadedFor()
        {
            Program.lng = "english";
            Program.xml = new loadXML(Program.languageFile);
            Assert.Equal(new[] { "english", "german" }, Program.xml.getLanguages());
            Assert.Equal("GPS started", Program.xml.getXMLElement("gpsstarted"));
            // An unknown key gives "entry missing".
            Assert.Equal("entry missing", Program.xml.getXMLElement("nosuchkey"));
            Program.lng = "german";
            // Changing lng without building a new loadXML gives "entry missing" here, not the
            // English text.
            Assert.Equal("entry missing", Program.xml.getXMLElement("gpsstarted"));
            Program.xml = new loadXML(Program.languageFile);
            Assert.Equal("GPS gestartet", Program.xml.getXMLElement("gpsstarted"));
        }

        [Fact]
        public void gpsFixesReachTheWindow()
        {
            // The first tick reports the device. The next two fixes have 1 satellite, below the 3
            // needed, so they stay invalid and the debug readout shows their counts 1, 5 and 1.
            // The third fix has 4 satellites, so it is valid and sets the position.
            start("10.5 20.25 1 5", "10.5 20.25 1 5", "48.125 9.5 4 6");
            pumpUntil(() => label(DockStyle.Bottom) == "GPS started");
            pumpUntil(() => label(DockStyle.Bottom) == "GPS connected");
            Assert.Null(Program.m.latitude);
            pumpUntil(() => label(DockStyle.Fill).Contains("Satellite Count:\n   1/5 (1)"));
            pumpUntil(() => Program.m.latitude != null);
            // ToString uses the current culture, matching the strings stored on the window.
            Assert.Equal(48.125.ToString(), Program.m.latitude);
            Assert.Equal(9.5.ToString(), Program.m.longditude);
            String shown = 48.125 + "\n" + 9.5;
            Assert.Equal(shown, label(DockStyle.Fill));
            // Waiting past another tick shows that the one-second readout no longer overwrites the
            // held position.
            DateTime later = DateTime.Now.AddSeconds(1.5);
            pumpUntil(() => DateTime.Now > later);
            Assert.Equal(shown, label(DockStyle.Fill));
        }

        [Fact]
        public void languageMenuSwitchesTheWindowAndLaterMessages()
        {
            // With an empty feed, the first tick stops the stub's timer and only the device state
            // arrives.
            start();
            Menu.MenuItemCollection languages = Program.m.Menu.MenuItems[0].MenuItems;
            languages.Cast<MenuItem>().First(i => i.Text == "german").PerformClick();
            Assert.Equal("Standortalarm", Program.m.Text);
            Assert.Equal("Sprache", Program.m.Menu.MenuItems[0].Text);
            // The click comes before any pumping, so the start message is written in the newly
            // chosen language.
            pumpUntil(() => label(DockStyle.Bottom) == "GPS gestartet");
        }

        [Fact]
        public void readoutsReportTheHeldFixUntilTheGpsStops()
        {
            start("48.125 9.5 4 6");
            GpsConnector gps = Program.gps;
            // Open, but no device state or position has arrived yet
            Assert.Equal("disabled", gps.getDeviceState());
            Assert.Equal(new DateTime(), gps.getGpsTime());
            Assert.Equal(0, gps.getSatelliteCount());
            pumpUntil(() => Program.m.latitude != null);
            Assert.Equal(4, gps.getSatelliteCount());
            Assert.Equal(4, gps.getSatellitesInSolution());
            Assert.Equal(6, gps.getSatellitesInView());
            Assert.NotEqual(new DateTime(), gps.getGpsTime());
            Assert.Equal("On", gps.getDeviceState());
            Assert.Equal(48.125.ToString(), gps.getLatitude());
            Assert.Equal(9.5.ToString(), gps.getLongitude());
            Assert.Contains("Latitude (DD):\n   " + 48.125, gps.getDebugInformation());
            // Stopping resets every readout: counts and time go to zero and default, and the
            // strings go to null.
            gps.stopGps();
            Assert.False(gps.getGpsStatus());
            Assert.Equal(0, gps.getSatelliteCount());
            Assert.Equal(0, gps.getSatellitesInSolution());
            Assert.Equal(0, gps.getSatellitesInView());
            Assert.Equal(new DateTime(), gps.getGpsTime());
            Assert.Null(gps.getDeviceState());
            Assert.Null(gps.getLatitude());
            Assert.Null(gps.getLongitude());
            Assert.Null(gps.getDebugInformation());
        }
    }
}
