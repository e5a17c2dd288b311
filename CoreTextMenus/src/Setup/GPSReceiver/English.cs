/*
 * Assigns the GPS receiver menu strings to inherited members in the constructor. AbstractBaseClass
 * is resolved from this namespace outward, so its base can differ from that of the same-named
 * class in Core.Text.
 */
namespace Core.Text.Menus.Setup.GPSReceiver {
    public class English: AbstractBaseClass {
        public English() {
            ENABLED = "Enabled";
            DISABLED = "Disabled";
            GPS_STATE_ENABLED = "GPS State (Enabled)";
            GPS_STATE_DISABLED = "GPS State (Disabled)";
            GPS_STATE = "GPS State";
            VIEW_STATUS = "View Status";
            TURNING_ON_GPS = "Turning On GPS...";
            TURNING_OFF_GPS = "Turning Off GPS...";
            // Each value label ends with ": ", so appending a reading such as 12.5 to ACCURACY
            // gives "Accuracy: 12.5".
            LATITUDE = "Latitude: ";
            LONGITUDE = "Longitude: ";
            SATELLITES_IN_VIEW = "Satellites in view: ";
            ACCURACY = "Accuracy: ";
            FIX_AQUIRED = "Fix Aquired: ";
            UPDATED = "Updated: ";
            CURRENT = "Current: ";
        }
    }
}
