/*
 * Sets the four keypad sound option strings in the constructor, matching the members its sibling
 * classes assign.
 */
namespace Core.Text.Menus.Setup.KeypadSounds {
    public class Portuguese: AbstractBaseClass {
        public Portuguese() {
            DISABLED = "Disabled";
            QUIET = "Quiet";
            LOUD = "Loud";
            DEFAULT = "Default";
        }
    }
}
