using UnityEngine;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// SHA-1 digests for the server requests, as lower-case hex of the text's UTF-8 bytes: HashPure is the
/// plain digest, Hash the digest signed with the game's secret, which the server shares.
/// </summary>
public static class SHA1
{
    private const string SECRET = "YOUR_HASH_SECRET";

    public static string HashPure(string strText)
    {
        byte[] tDigest = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(strText ?? string.Empty));
        StringBuilder sbHex = new StringBuilder(tDigest.Length * 2);
        foreach (byte b in tDigest)
        {
            sbHex.Append(b.ToString("x2"));
        }
        return sbHex.ToString();
    }

    /// <summary>
    /// The digest of the secret followed by the text.
    /// </summary>
    public static string Hash(string strText)
    {
        return HashPure(SECRET + strText);
    }
}
