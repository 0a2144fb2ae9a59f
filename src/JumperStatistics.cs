/*
 * Looks up jumper statistics by name in a static list filled by a JumperStatisticsLoader. A
 * missing name gives an error or an all-zero statistic.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumperStatistics
{
  private static List<JumperStatistic> jumperStatistics = new List<JumperStatistic>();
  private static bool initialized = false;

  public JumperStatistics()
  {
  }

  public static JumperStatistic GetStatistic(string statisticName, bool throwException = false)
  {
    // Scriptable object
    InitializeStatisticsINI(new ScriptableObjectJumperStatistics());
    // Find returns the first entry with a matching name, so any later duplicates are never
    // returned.
    JumperStatistic statistic = jumperStatistics.Find(x => x.name == statisticName);

    if(statistic == null)
    {
      if (throwException)
      {
        throw new System.Exception("Error occured while getting statistic: " + statisticName);
      }

      // The zero-valued fallback is not added to the list, so the next lookup repeats this path.
      statistic = GetEmpty(statisticName);
    }

    return statistic;
  }

  private static JumperStatistic GetEmpty(string statisticName)
  {
    JumperStatistic jumperStatistic = new JumperStatistic();
    jumperStatistic.name = statisticName;
    jumperStatistic.initial = 0;
    jumperStatistic.ratio = 0;

    return jumperStatistic;
  }

  private static void InitializeStatisticsINI(JumperStatisticsLoader loader)
  {
    jumperStatistics = loader.LoadStatistics();
    initialized = true;
  }
}

[System.Serializable]
public class JumperStatistic
{
  public string name;
  public float initial;
  public float ratio;

  public JumperStatistic() { }
}
