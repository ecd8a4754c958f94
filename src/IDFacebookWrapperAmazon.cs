/*
 * Empty singleton type that does not derive from IDFacebookWrapper and adds no members.
 */
using UnityEngine;

public class IDFacebookWrapperAmazon : TSingleton<IDFacebookWrapperAmazon>
{
}
