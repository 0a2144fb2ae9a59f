/*
 * On Start, passes the inspector-set totalCount to the LoopScrollRect on the same object and has
 * it refill its cells.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SG
{
    [RequireComponent(typeof(LoopScrollRect))]
    [DisallowMultipleComponent]
    public class InitOnStart : MonoBehaviour
    {
        public int totalCount = -1;

        void Start()
        {
            LoopScrollRect ls = GetComponent<LoopScrollRect>();
            ls.totalCount = totalCount;
            ls.RefillCells();
        }
    }
}
