/*
 * Assigns the GPS receiver menu strings in the constructor. The members are the same 15 that the
 * other classes in this namespace set, and AbstractBaseClass resolves from this namespace outward.
 */
namespace Core.Text.Menus.Setup.GPSReceiver {
    public class Portuguese: AbstractBaseClass {
        public Portuguese() {
            ENABLED = "Enabled";
            DISABLED = "Disabled";
            GPS_STATE_ENABLED = "GPS State (Enabled)";
            GPS_STATE_DISABLED = "GPS State (Disabled)";
            GPS_STATE = "GPS State";
            VIEW_STATUS = "View Status";
            TURNING_ON_GPS = "Turning On GPS...";
            TURNING_OFF_GPS = "Turning Off GPS...";
            // Each label ends with ": ", so text appended directly after it, such as a coordinate,
            // stays separated.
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
