// Stand-in for Prime31's GoogleCloudMessaging: register answers at once through GoogleCloudMessagingManager with a
// registration id made from the sender id and this machine ("local-" and 16 hex digits of a SHA-256), no network.
using System.Security.Cryptography;
using System.Text;

public static class GoogleCloudMessaging
{
    public static void register(string senderId)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(senderId + "|" + System.Environment.MachineName));
        GoogleCloudMessagingManager.OnRegistrationSucceeded("local-" + System.Convert.ToHexString(hash).Substring(0, 16).ToLowerInvariant());
    }
}
