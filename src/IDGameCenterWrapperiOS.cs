/*
 * Empty subclass of IDGameCenterWrapper that overrides and adds nothing.
 */
using UnityEngine;

public class IDGameCenterWrapperiOS : IDGameCenterWrapper
{
}
