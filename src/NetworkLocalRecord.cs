/*
 * One local record: the hill id as text, not an integer, and a distance.
 */
using System;

[Serializable]
public class NetworkLocalRecord
{
    public string hill_id;
    public float distance;
}
