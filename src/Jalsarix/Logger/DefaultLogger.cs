namespace Jalsarix.Logger
{
    /// <summary>
    /// Writes through the game's Logger, keeping only messages at or above Level.
    /// </summary>
    public class DefaultLogger : ILogger
    {
        public Loglevels Level { get; set; } = Loglevels.Info;

        public void I(string tag, string message)
        {
            if (Level <= Loglevels.Info)
            {
                // Inside this namespace the bare name Logger is the namespace, hence global::.
                global::Logger.I(message, tag);
            }
        }

        public void E(string tag, string message)
        {
            if (Level <= Loglevels.Error)
            {
                global::Logger.E(message, tag);
            }
        }
    }
}
