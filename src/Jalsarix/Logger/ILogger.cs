namespace Jalsarix.Logger
{
    /// <summary>
    /// Log sink of the network layer; tag first, then the message.
    /// </summary>
    public interface ILogger
    {
        Loglevels Level { get; set; }

        void I(string tag, string message);

        void E(string tag, string message);
    }
}
