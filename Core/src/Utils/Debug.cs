/*
 * Forwards print and garbage-collection calls to Microsoft.SPOT.Debug only while the static
 * Enabled flag is true; otherwise both calls do nothing.
 */
namespace Core.Utils {
    public class Debug {
        
        public static bool Enabled = false;

        public static void Print(string aString) {
            if(Enabled) {
                Microsoft.SPOT.Debug.Print(aString);
            }
        }

        public static void GC(bool aForce) {
            if (Enabled) {
                Microsoft.SPOT.Debug.GC(aForce);
            }
        }
    }
}
