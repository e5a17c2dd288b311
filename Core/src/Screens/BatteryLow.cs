/*
 * Draws the battery-low phrase centred, passing on the flag for waiting on a key.
 */
namespace Core.Screens
{
    /// <summary>
    /// The low-battery warning.
    /// </summary>
    public static class BatteryLow
    {
        public static void Draw(bool aWaitForKeypress)
        {
            GenericMessage.DrawCentered(Text.Phrases.Common.BATTERY_LOW, aWaitForKeypress);
        }
    }
}
