namespace Jalsarix.Network
{
    /// <summary>
    /// Turns request bodies into JSON.
    /// </summary>
    public interface IJsonEncoder
    {
        string Encode(object obj);
    }
}
