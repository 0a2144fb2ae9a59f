/*
 * Looks up a flag asset by world name in an inspector-set list, returning the first match or null.
 */
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;

public class CountryFlagsManager : MonoBehaviour
{
    [SerializeField] List<CountryFlag> countryFlags = new List<CountryFlag>();

    public CountryFlag GetCountryFlag(string worldName)
	{
        return this.countryFlags.Find(x => x.worldName == worldName);
	}
}
