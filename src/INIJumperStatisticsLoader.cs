/*
 * Builds jumper statistics from a text resource named "JumperStatistics" read through INIParser.
 * Each name that GetKeys returns becomes one JumperStatistic, and its "initial" and "ratio" values
 * are read under that name.
 */
using System.Collections.Generic;
using UnityEngine;

public class INIJumperStatisticsLoader: JumperStatisticsLoader
{
  public INIJumperStatisticsLoader()
  {
  }

  /// <summary>
  /// Reads the resource on every call and hands back a new list. Any "initial" or "ratio" value
  /// that cannot be read falls back to 0.
  /// </summary>
  public List<JumperStatistic> LoadStatistics()
  {
    TextAsset iniFile = Resources.Load<TextAsset>("JumperStatistics");
    INIParser iniParser = new INIParser();
    iniParser.Open(iniFile);

    List<JumperStatistic> loadedStatistics = new List<JumperStatistic>();
    
    foreach(string key in iniParser.GetKeys())
    {
      loadedStatistics.Add(
        new JumperStatistic {
          name = key,
          initial = iniParser.ReadValue(key, "initial", 0),
          ratio = iniParser.ReadValue(key, "ratio", 0)
        }
      );
    }

    iniParser.Close();

    return loadedStatistics;
  }
}
