/*
 * Sets the four keypad sound option strings on inherited members in the constructor.
 */
namespace Core.Text.Menus.Setup.KeypadSounds {
    public class Chinese: AbstractBaseClass {
        public Chinese() {
            DISABLED = "残疾人";
            QUIET = "宁静的";
            LOUD = "高声";
            DEFAULT = "缺省";
        }
    }
}
