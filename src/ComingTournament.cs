/*
 * Displays a coming tournament's date and round times in three assigned Text fields;
 * TournamentInfoSchedule holds the same three strings as plain data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComingTournament : MonoBehaviour
{   
    public Text TournamentDateText;
    public Text FirstRoundTimeText;
    public Text SecondRoundTimeText;

    public void SetTournamentData(string tournamentDate, string firstRoundDate, string secondRoundDate)
    {
        this.TournamentDateText.text = tournamentDate;
        this.FirstRoundTimeText.text = firstRoundDate;
        this.SecondRoundTimeText.text = secondRoundDate;
    }
}

public class TournamentInfoSchedule
{
    public string dateAndHill;
    public string firstRoundDate;
    public string secondRoundDate;
}
