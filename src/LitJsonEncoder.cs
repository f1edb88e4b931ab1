/*
 * Adapts LitJson's JsonMapper to IJsonEncoder, turning JSON text into typed objects and back.
 */
using LitJson;
using Jalsarix.Network;


public class LitJsonEncoder : IJsonEncoder
{
    #region IJsonEncoder implementation

    public T Decode<T>(string json)
    {
        return JsonMapper.ToObject<T>(json);
    }

    public string Encode(object obj)
    {
        return JsonMapper.ToJson(obj);
    }


    #endregion
}
