/*
 * Serializable data holder for a user's platform ids, name, numeric gender, level and vip, and
 * date, profile, preferences and s strings.
 */
using UnityEngine;

[System.Serializable]
public class NetworkVeryficationUserPreferences : System.Object 
{
	
	public string facebook_id;
	public string google_play_id;
	public string game_center_id;
	public string name;
	public int gender;
	public int level;
	public string profile;
	public int vip;
	public string date;
	public string preferences;
	public string s;
	

}
