/*
 * Sets the four keypad sound option strings in the constructor, the same members the sibling
 * classes assign.
 */
namespace Core.Text.Menus.Setup.KeypadSounds {
    public class English: AbstractBaseClass {
        public English() {
            DISABLED = "Disabled";
            QUIET = "Quiet";
            LOUD = "Loud";
            DEFAULT = "Default";
        }
    }
}
