/*
 * Loads jumper statistics from the "JumperStatisticsData" asset in Resources. The list comes back
 * from the asset itself, so changes to it change the asset's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptableObjectJumperStatistics : JumperStatisticsLoader
{
  public ScriptableObjectJumperStatistics() { }

  public List<JumperStatistic> LoadStatistics()
  {
    JumperStatisticsScriptableList scriptableList = Resources.Load<JumperStatisticsScriptableList>("JumperStatisticsData");

    if(scriptableList != null)
    {
      return scriptableList.jumperStatistics;
    }

    // If the asset is missing, the result is an empty list, so every lookup falls back to zero
    // values.
    return new List<JumperStatistic>();
  }
}

[CreateAssetMenu(menuName = "SJC/Jumper Statistics")]
public class JumperStatisticsScriptableList : ScriptableObject
{
  public List<JumperStatistic> jumperStatistics = new List<JumperStatistic>();
}
