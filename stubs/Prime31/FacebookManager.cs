// Stand-in for Prime31's FacebookManager: the sign-in events that FacebookAndroid raises.
using Prime31;

public static class FacebookManager
{
    public static event System.Action sessionOpenedEvent;
    public static event System.Action<P31Error> loginFailedEvent;
    public static event System.Action reauthorizationSucceededEvent;
    public static event System.Action<P31Error> reauthorizationFailedEvent;

    internal static void OnSessionOpened() { sessionOpenedEvent?.Invoke(); }
    internal static void OnLoginFailed(P31Error error) { loginFailedEvent?.Invoke(error); }
    internal static void OnReauthorizationSucceeded() { reauthorizationSucceededEvent?.Invoke(); }
    internal static void OnReauthorizationFailed(P31Error error) { reauthorizationFailedEvent?.Invoke(error); }
}
