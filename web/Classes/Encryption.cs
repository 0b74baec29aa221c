/// <summary>
/// Encryption of the licence data; the same cipher as Cryptographys.Cryptography.
/// </summary>
public class Encryption
{
    public static string Encrypt(string text, string key)
    {
        return Cryptographys.Cryptography.Encrypt(text, key);
    }

    public static string Decrypt(string text, string key)
    {
        return Cryptographys.Cryptography.Decrypt(text, key);
    }
}
