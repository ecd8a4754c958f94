using UnityEngine;

/// <summary>
/// Turns cloud saving on and off for the options dialog; the choice is kept by IDCloudWrapper.
/// </summary>
public class IDCloudManager : TSingleton<IDCloudManager>
{
    public void EnableCloud()
    {
        IDCloudWrapper.CloudEnabled = true;
    }

    public void DisableCloud()
    {
        IDCloudWrapper.CloudEnabled = false;
    }
}
