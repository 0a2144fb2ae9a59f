using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Refreshes every registered money and points label after the player's money or points change.
/// </summary>
public class MoneyAndPointsUpdater : MonoBehaviour
{
    private List<GameObject> moneyObjects = new List<GameObject>();
    private List<GameObject> pointsObjects = new List<GameObject>();

    public void registerMoneyObject(GameObject moneyObject)
    {
        moneyObjects.Add(moneyObject);
    }

    public void registerPointsObject(GameObject pointsObject)
    {
        pointsObjects.Add(pointsObject);
    }

    /// <summary>
    /// Labels destroyed since they registered are dropped.
    /// </summary>
    public void updateMoney()
    {
        moneyObjects.RemoveAll(x => x == null);

        foreach (GameObject moneyObject in moneyObjects)
        {
            moneyObject.GetComponent<GetMoney>().updateMoney();
        }
    }

    public void updatePoints()
    {
        pointsObjects.RemoveAll(x => x == null);

        foreach (GameObject pointsObject in pointsObjects)
        {
            pointsObject.GetComponent<GetPoints>().updatePoints();
        }
    }
}
