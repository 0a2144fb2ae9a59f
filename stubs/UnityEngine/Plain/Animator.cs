// Stand-in for Unity's UnityEngine.Animator (plain: keeps parameters and the state named by Play; no clips run, no events fire).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }

        public bool GetBool(string name)
        {
            object value;
            return parameters.TryGetValue(name, out value) && value is bool b && b;
        }

        public void Play(string stateName, int layer = -1)
        {
            states[layer < 0 ? 0 : layer] = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string name;
            states.TryGetValue(layerIndex, out name);
            return new AnimatorStateInfo(name);
        }

        /// <summary>
        /// Always false here, as no transitions run; Unity reports true while one is blending.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        public void Rebind()
        {
            parameters.Clear();
            states.Clear();
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        /// <summary>
        /// Always 0 here, where Unity gives the state's duration in seconds.
        /// </summary>
        public float length => 0f;

        public bool IsName(string name) => name != null && name == stateName;
    }
}
