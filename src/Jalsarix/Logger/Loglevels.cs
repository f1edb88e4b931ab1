namespace Jalsarix.Logger
{
    /// <summary>
    /// The lowest level an ILogger writes; None writes nothing.
    /// </summary>
    public enum Loglevels
    {
        Debug,
        Info,
        Error,
        None
    }
}
