namespace Yeast;

/// <summary>
/// engine.io's "yeast" encoding: a number written in 64 characters, shortest first.
/// </summary>
public static class Yeast
{
    private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-_";

    public static string Encode(long num)
    {
        string encoded = string.Empty;
        do
        {
            encoded = Alphabet[(int)(num % Alphabet.Length)] + encoded;
            num /= Alphabet.Length;
        }
        while (num > 0);

        return encoded;
    }
}
