/*
 * Inherits IDFacebookWrapper unchanged, so Login, Logout and HasToken keep the base behavior.
 */
using UnityEngine;

public class IDFacebookWrapperiOS : IDFacebookWrapper
{
}
