// Stand-in for Prime31's GoogleCloudMessagingManager: the push registration event that GoogleCloudMessaging raises.
public static class GoogleCloudMessagingManager
{
    public static event System.Action<string> registrationSucceededEvent;

    internal static void OnRegistrationSucceeded(string registrationId) { registrationSucceededEvent?.Invoke(registrationId); }
}
