/*
 * Asset holding a list of id and sprite pairs that are looked up by id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Create Skis Data")]
public class SkisContainer : ScriptableObject
{
    public int Count { get { return skisData.Count; } }
    [SerializeField] private List<SkisData> skisData = new List<SkisData>();

    public Sprite GetSkis(int id)
    {
        // The first entry with a matching id wins, and an unknown id returns null.
        var data = skisData.Find(x => x.id == id);
        return data == null ? null : data.sprite;
    }

    [System.Serializable] private class SkisData
    {
        public int id;
        public Sprite sprite;
    }
}
