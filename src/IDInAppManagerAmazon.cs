/*
 * Empty subclass of IDInAppManager that overrides and adds nothing.
 */
using UnityEngine;

public class IDInAppManagerAmazon : IDInAppManager
{
}
