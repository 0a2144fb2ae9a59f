/*
 * Contract for loading jumper statistics and returning them as a list.
 */
using System.Collections.Generic;

public interface JumperStatisticsLoader {
 	List<JumperStatistic> LoadStatistics ();
}
