namespace SytaVex.GameUtils
{
    // Sent to the ad server as a number.
    public enum e_Platforms
    {
        Android,
        Ios
    }
}
