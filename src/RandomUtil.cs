using System.Text;

public static class RandomUtil
{
    private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// A string of the given length made of letters and digits.
    /// </summary>
    public static string RandomStringInSize(int size)
    {
        StringBuilder sb = new StringBuilder(size);
        for (int i = 0; i < size; i++)
        {
            sb.Append(Chars[UnityEngine.Random.Range(0, Chars.Length)]);
        }
        return sb.ToString();
    }
}
