/*
 * Starts a screenshot capture named Screenshot.png on Start; GetScreenshotPath returns that file
 * name joined to Application.persistentDataPath.
 */
using UnityEngine;
using System.IO;

namespace VoxelBusters.NativePlugins.Demo
{
	public class Utility : MonoBehaviour
	{
		#region Unity Methods
		
		private void Start ()
		{
			ScreenCapture.CaptureScreenshot("Screenshot.png");
		}
		#endregion

		#region API Methods

		public static string GetScreenshotPath ()
		{
			return Path.Combine(Application.persistentDataPath, "Screenshot.png");
		}

		#endregion
	}
}
