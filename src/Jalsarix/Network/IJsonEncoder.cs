namespace Jalsarix.Network
{
    /// <summary>
    /// Turns request bodies into JSON and JSON into objects.
    /// </summary>
    public interface IJsonEncoder
    {
        T Decode<T>(string json);

        string Encode(object obj);
    }
}
