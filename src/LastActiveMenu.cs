/*
 * Records the last active menu in a static field, so Set and IsLastActive are called on the type
 * rather than on the singleton instance. Until Set is called, the value is None.
 */
using UnityEngine;

public class LastActiveMenu : Singleton<LastActiveMenu>
{
    public enum Menu
    {
        None = 0,
        Regions = 1,
        Competitions = 2,
        Map = 3,
        FriendsRivalry = 4,
        RankingRivalry = 5,
        ChestsShop = 6,
        ChestsEquipment = 7,
        HotSeat = 8,
        Facebook = 9,
        OnlineTournaments = 10
    }

    private static Menu lastActiveMenu;

    public static void Set(Menu activeMenu)
    {
        lastActiveMenu = activeMenu;
    }

    public static bool IsLastActive(Menu menu)
    {
        if (lastActiveMenu == menu)
        {
            return true;
        }
        return false;
    }
}
