/*
 * Holds Globals and PlayerScore fields; its Start does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBPrizes : MonoBehaviour
{
    private Globals globals;
    private List<PlayerScore> podium;

    void Start()
    {

    }
}
