using UnityEngine;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins.Demo
{
	public class WebViewDemo : NPDisabledFeatureDemo
	{
		#region Fields
		
		[SerializeField]
		private string		m_url;
		
		/// <summary>
		/// Multiline(6) gives this field a six-line text box in the Inspector.
		/// </summary>
		[SerializeField, Multiline(6)]
		private string		m_HTMLString;
		
		[SerializeField]
		private string		m_javaScript;			// JavaScript string that needs to be evaulated
		
		[SerializeField]
		private string		m_evalString;			// JavaScript function that needs to be called
		
		/// <summary>
		/// Inspector edits replace all three default schemes rather than adding to them.
		/// </summary>
		[SerializeField]
		private string[]	m_schemeList			= new string[3] { "unity", "mailto", "tel" };	// List of the scheme that we need to listen for
		
		#endregion
	}
}
