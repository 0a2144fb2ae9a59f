/*
 * Abstract callback that fills the cell at the given transform with the data for item index idx.
 */
using UnityEngine;
namespace UnityEngine.UI
{
    public abstract class LoopScrollDataSource
    {
        public abstract void ProvideData(Transform transform, int idx);
    }
}
