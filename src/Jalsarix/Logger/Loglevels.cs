namespace Jalsarix.Logger
{
    /// <summary>
    /// The lowest level an ILogger writes.
    /// </summary>
    public enum Loglevels
    {
        Debug,
        Info,
        Error
    }
}
