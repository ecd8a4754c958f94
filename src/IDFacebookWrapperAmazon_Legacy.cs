/*
 * Empty singleton class that inherits everything from TSingleton and adds nothing.
 */
using UnityEngine;

public class IDFacebookWrapperAmazon_Legacy : TSingleton<IDFacebookWrapperAmazon_Legacy>
{	
}
