/*
 * Starts the Cluify Android library through Unity's Java bridge, acting only on the first
 * InitializeCluify call. Below the runtime-permission SDK level the library is started directly;
 * otherwise it is asked to request permissions. Both Java calls receive Unity's current activity,
 * and the SDK level is read from Build.VERSION.SDK_INT.
 */
using System;
using UnityEngine;

public class CluifyManager
{
	public static int RUNTIME_PERMISSIONS_MIN_SDK_LEVEL = 23; // Marshmallow 6.0
	/// <summary>
	/// Static, so the guard holds across all callers for the whole run; it is set whichever branch
	/// was taken.
	/// </summary>
	private static bool isInitialized = false;

	public static void InitializeCluify()
	{
		if (isInitialized)
			return;

		if (GetSDKLevel() < RUNTIME_PERMISSIONS_MIN_SDK_LEVEL)
		{
			Debug.Log("Starting cluify");
			StartCluify();
		}
		else
		{
			Debug.Log("Requesting permissions");
			RequestCluifyPermissions();
		}

		isInitialized = true;
	}

	public static void StartCluify()
	{
		using (var manager = new AndroidJavaClass("com.cluify.android.CluifyManager"))
		{
			manager.CallStatic("start", GetActivity());
		}
	}

	public static void RequestCluifyPermissions()
	{
		using (var manager = new AndroidJavaClass("com.cluify.android.CluifyManager"))
		{
			manager.CallStatic("requestPermissions", GetActivity());
		}
	}

	public static AndroidJavaObject GetActivity()
	{
		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			return activity;
		}
	}

	public static int GetSDKLevel()
	{
		// "I" is the JNI type signature for an int field.
		IntPtr versionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
		IntPtr sdkIntFieldID = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
		int sdkInt = AndroidJNI.GetStaticIntField(versionClass, sdkIntFieldID);

		return sdkInt;
	}
}
