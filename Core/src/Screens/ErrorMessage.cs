namespace Core.Screens
{
    /// <summary>
    /// An error shown in place of the current screen. A modal message stays up until the menu
    /// that drew it handles the next key.
    /// </summary>
    public static class ErrorMessage
    {
        public enum MessageType
        {
            Modal
        }

        public static void Draw(string aText, MessageType aType)
        {
            GenericMessage.DrawCentered(aText, false);
        }
    }
}
