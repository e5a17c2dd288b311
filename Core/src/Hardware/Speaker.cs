namespace Core.Hardware
{
    /// <summary>
    /// The speaker is the beeper; Init claims its pin and leaves it silent.
    /// </summary>
    public static class Speaker
    {
        public static void Init()
        {
            Beeper.Off();
        }
    }
}
