using UnityEngine;

namespace VoxelBusters.NativePlugins.Demo
{
	public class TwitterDemo : NPDisabledFeatureDemo
	{
		#region Fields

		[SerializeField]
		private Texture2D         m_shareImage;            // Image that will be shared

		/// <summary>
		/// Values set in the Inspector replace these field defaults once the object is saved.
		/// </summary>
		[SerializeField]
		private string            m_shareMessage                  = "this is what I wanted to share";     // We will share the text

		[SerializeField]
		private string            m_shareURL                      = "http://www.voxelbusters.com";        // We will share thsi URL

		#endregion
	}
}
