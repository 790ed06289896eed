namespace Beldator.Helpers
{
    /// <summary>
    /// Values passed through as system sound codes.
    /// </summary>
    public enum BeepType
    {
        SimpleBeep = -1,
        Ok = 0,
        IconHand = 16,
        IconQuestion = 32,
        IconExclamation = 48,
        IconAsterisk = 64,
    }
}
