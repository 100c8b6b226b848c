// Stand-in for the GPS device and its driver wrapper (the managed wrapper of the Windows Mobile GPS
// Intermediate Driver), which can't be had here. It plays the fixes of the text file named by the
// environment variable GPS_FEED, one a second: "latitude longitude satellitesInSolution satellitesInView".
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public enum GpsServiceState { Off, On }

    public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);
    public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);

    public class DeviceStateChangedEventArgs : EventArgs
    {
        public GpsDeviceState DeviceState;
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public GpsPosition Position;
    }

    public class GpsDeviceState
    {
        public String FriendlyName;
        public GpsServiceState ServiceState = GpsServiceState.On;
        public GpsServiceState DeviceState = GpsServiceState.On;
    }

    public class GpsPosition
    {
        public double Latitude, Longitude;
        public bool LatitudeValid, LongitudeValid;
        public int SatelliteCount;
        public bool SatelliteCountValid = true, SatellitesInSolutionValid = true, SatellitesInViewValid = true;
        public DateTime Time = DateTime.UtcNow;
        public bool TimeValid = true;
        int[] inSolution, inView;

        /// One line of the feed
        public GpsPosition(String line)
        {
            String[] v = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            Latitude = double.Parse(v[0], CultureInfo.InvariantCulture);
            Longitude = double.Parse(v[1], CultureInfo.InvariantCulture);
            SatelliteCount = int.Parse(v[2]);
            inSolution = new int[SatelliteCount];
            inView = new int[int.Parse(v[3])];
            // A GPS needs three satellites for a fix
            LatitudeValid = LongitudeValid = SatelliteCount >= 3;
        }

        public String LatitudeInDegreesMinutesSeconds { get { return toDegreesMinutesSeconds(Latitude); } }
        public String LongitudeInDegreesMinutesSeconds { get { return toDegreesMinutesSeconds(Longitude); } }
        /// <summary>
        /// Only the counts are kept, as arrays of zeros, where the real wrapper returns Satellite
        /// objects.
        /// </summary>
        public int[] GetSatellitesInSolution() { return inSolution; }
        public int[] GetSatellitesInView() { return inView; }

        static String toDegreesMinutesSeconds(double value)
        {
            double minutes = (Math.Abs(value) % 1) * 60;
            return (value < 0 ? "-" : "") + (int)Math.Abs(value) + "° " + (int)minutes + "' " + ((minutes % 1) * 60).ToString("0.##") + "\"";
        }
    }

    public class Gps
    {
        public bool Opened;
        public event DeviceStateChangedEventHandler DeviceStateChanged;
        public event LocationChangedEventHandler LocationChanged;
        Timer timer = new Timer();
        String feed;
        String[] lines;
        int next;

        public Gps()
        {
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void Open()
        {
            feed = Environment.GetEnvironmentVariable("GPS_FEED");
            lines = feed == null ? new String[0] : File.ReadAllLines(feed);
            next = -1;
            Opened = true;
            timer.Start();
        }

        public void Close()
        {
            timer.Stop();
            Opened = false;
        }

        /// The first tick reports the device, each later one the next fix
        private void timer_Tick(object sender, EventArgs e)
        {
            // Events fire on the UI thread from a Windows Forms timer, where the real wrapper
            // raises them from its own worker thread. The stub also plays each feed line once and
            // then stops, rather than following a device.
            int line = next++;
            if (next >= lines.Length)
            {
                timer.Stop();
            }
            if (line < 0)
            {
                DeviceStateChangedEventArgs args = new DeviceStateChangedEventArgs();
                args.DeviceState = new GpsDeviceState();
                args.DeviceState.FriendlyName = Path.GetFileName(feed);
                DeviceStateChanged(this, args);
            }
            else
            {
                LocationChangedEventArgs args = new LocationChangedEventArgs();
                args.Position = new GpsPosition(lines[line]);
                LocationChanged(this, args);
            }
        }
    }
}
