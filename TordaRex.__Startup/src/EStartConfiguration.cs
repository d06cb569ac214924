namespace TordaRex.__Startup
{
    /// <summary>
    /// The part the launcher starts at once; the numeric start argument is compared with these,
    /// and -1 stands for none.
    /// </summary>
    public enum EStartConfiguration
    {
        SERVER = 0,
        HOTSPOT = 1,
        TICKETSTATION = 2
    }
}
