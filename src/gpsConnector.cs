/*
 * Wraps the Windows Mobile sample Gps API. startGps and stopGps open and close the device, and its
 * two events store the latest device state and position in fields. Each event also rebuilds a
 * debug text through UpdateData and drives Program.m: it sends coordinates, shows bottom-panel
 * messages looked up in Program.xml, and makes calls that depend on the satellite count. The
 * public getters read the stored fields and fall back to 0, null or an empty DateTime when the GPS
 * is closed or data is missing.
 */
using System;
using Microsoft.WindowsMobile.Samples.Location;
using System.Windows.Forms;

namespace locationAlarm
{
    class GpsConnector
    {
        /// <summary>
        /// device and position stay null until the first DeviceStateChanged and LocationChanged
        /// events arrive; until then the getters rely on their catch blocks.
        /// </summary>
        GpsDeviceState device = null;     // Currently detected device
        GpsPosition position = null;              // Last position acquire from GPS
        Gps gps;                          // The GPS API object
        EventHandler updateDataHandler;   // Event handler for updating state
        /// <summary>
        /// Debug text built by UpdateData and returned by getDebugInformation; an empty value means
        /// nothing has been built yet.
        /// </summary>
        String str = "";
        public GpsConnector()
        {
            // Create Delegates
            gps = new Gps();
            // UpdateData is wrapped as an EventHandler so both event handlers can pass it to
            // Program.m.Invoke.
            updateDataHandler = new EventHandler(UpdateData);
            // The handlers are attached here, but events only arrive after startGps has opened the
            // GPS.
            gps.DeviceStateChanged += new DeviceStateChangedEventHandler(gps_DeviceStateChanged);
            gps.LocationChanged += new LocationChangedEventHandler(gps_LocationChanged);
        }

        public void startGps()
        {
            // Opening is skipped when the GPS is already open, so a repeated call does nothing.
            if (gps.Opened == false)
            {
                gps.Open();
            }
        }

        public void stopGps()
        {
            if (gps.Opened == true)
            {
                gps.Close();
            }
        }

        /// Event handler when the GPS location has changed
        protected void gps_LocationChanged(object sender, LocationChangedEventArgs args)
        {

            // position is stored first because UpdateData and every getter used below read it.
            position = args.Position;
            // UpdateData runs after the new position is stored, so the debug text includes it.
            Program.m.Invoke(updateDataHandler);
            Program.m.longditude = getLongitude();
            Program.m.latitude = getLatitude();

            // The satellite count is 0 unless all three satellite validity flags are set. With 2
            // satellites the connected message shows and startPositionCheck runs; with 0 only
            // startPositionCheck runs; with 5 the message shows and unsetTheRIL runs.
            if (getSatelliteCount() > 0)
            {
                Program.m.changeBottomPanel(Program.xml.getXMLElement("gpsconnected"));
            }
            if (getSatelliteCount() < 3)
            {
                Program.m.startPositionCheck();
            }
            else           
            {
                Program.m.unsetTheRIL();
            }
        }

        /// Event handler when the GPS hardware state has changed
        private void gps_DeviceStateChanged(object sender, DeviceStateChangedEventArgs args)
        {
            device = args.DeviceState;
            Program.m.Invoke(updateDataHandler);
            // The started message is shown on every device state change; if the GPS is no longer
            // open, startPositionCheck is called, as it is for a fix with fewer than 3 satellites.
            Program.m.changeBottomPanel(Program.xml.getXMLElement("gpsstarted"));
            if (getGpsStatus() == false)
            {
                Program.m.startPositionCheck();
            }            
        }

        private void UpdateData(object sender, EventArgs args)
        {
                // str is reassigned only when a device state is known; otherwise the position
                // lines are appended to the earlier text.
                if ((gps.Opened) && (device != null))
                    str = device.FriendlyName + " " + device.ServiceState + ", " + device.DeviceState+ "\n";
                if (gps.Opened && (position != null))
                {
                    // Each block adds a line only for fields the driver marked valid.
                    if (position.LatitudeValid)
                    {
                        str += "Latitude (DD):\n   " + position.Latitude + "\n";
                        str += "Latitude (D,M,S):\n   " + position.LatitudeInDegreesMinutesSeconds + "\n";
                    }
                    if (position.LongitudeValid)
                    {
                        str+= "Longitude (DD):\n   " + position.Longitude + "\n";
                        str += "Longitude (D,M,S):\n   " + position.LongitudeInDegreesMinutesSeconds + "\n";
                    }                    
                    if ( position.SatellitesInSolutionValid && 
                         position.SatellitesInViewValid && 
                         position.SatelliteCountValid ) 
                    {
                        // Written as in-solution/in-view (count), for example 4/9 (4).
                        str += "Satellite Count:\n   " + 
                               position.GetSatellitesInSolution().Length + "/" + 
                               position.GetSatellitesInView().Length + 
                               " (" + position.SatelliteCount + ")\n";
                    }
                    if (position.TimeValid)
                    {
                        str += "Time:\n   " + position.Time.ToString() + "\n";
                    }
                }
        }

        public bool getGpsStatus()
        {
            // Any exception while reading Opened is reported as closed.
            try
            {
                return gps.Opened;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// A default DateTime (DateTime.MinValue) means no time. It is returned when the GPS is
        /// closed, when the time is invalid, or when position is still null and the catch runs.
        /// </summary>
        public DateTime getGpsTime()
        {
            if (gps.Opened)
            {
                try
                {
                    if (position.TimeValid)
                    {
                        return position.Time;
                    }
                    else
                    {
                        return new DateTime();
                    }
                }
                catch (Exception ex)
                {
                    return new DateTime();
                }
            }
            else
            {
                return new DateTime();
            }
        }

        public String getDeviceState()
        {
            if (gps.Opened)
            {
                try
                {
                    // device is null before the first DeviceStateChanged event, so the catch
                    // returns the localized disabled text instead; when the GPS is closed the
                    // method returns null.
                    return device.DeviceState.ToString();
                }
                catch (Exception ex)
                {
                    return Program.xml.getXMLElement("disabled");
                }
            }
            else
            {
                return null;
            }
        }

        public int getSatellitesInView()
        {
            if (gps.Opened)
            {
                try
                {
                    // This needs all three flags, the same check used in UpdateData and the other
                    // satellite getters, so one missing flag gives 0.
                    if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                    {
                        return position.GetSatellitesInView().Length;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        public int getSatellitesInSolution()
        {
            if (gps.Opened)
            {
                try
                {
                    if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                    {
                        return position.GetSatellitesInSolution().Length;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        public int getSatelliteCount()
        {
            if (gps.Opened)
            {
                try
                {
                    if (position.SatellitesInSolutionValid && position.SatellitesInViewValid && position.SatelliteCountValid)
                    {
                        // This is the value that gps_LocationChanged compares with 0 and 3.
                        return position.SatelliteCount;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        public String getLatitude()
        {
            if (gps.Opened)
            {
                try
                {
                    // The validity flag decides the result; a null position lands in the catch and
                    // also gives null. gps_LocationChanged stores the returned string in
                    // Program.m.latitude.
                    if (position.Latitude.ToString() != "" && position.LatitudeValid)
                    {
                        return position.Latitude.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    return null;   
                }
            }
            else
            {
                return null;
            }
        }

        public String getLongitude()
        {
            if (gps.Opened)
            {
                try
                {
                    // Same rules as getLatitude; the result goes to Program.m.longditude.
                    if (position.Longitude.ToString() != "" && position.LongitudeValid)
                    {
                        return position.Longitude.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public String getDebugInformation()
        {
            if (gps.Opened)
            {
                // An empty str is reported as null, as is any call made while the GPS is closed.
                if (str != "")
                {
                    return str;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
