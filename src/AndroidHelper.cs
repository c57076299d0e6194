using UnityEngine;

/// <summary>
/// Finds the native SDK's Java classes.
/// </summary>
public class AndroidHelper
{
	public const string PackageName = "com.game.sdk.";

	public static AndroidJavaClass getIapManagerAndroidObject()
	{
		return new AndroidJavaClass(PackageName + "IapManager");
	}
}
