// Stand-in for SwissArmyLib's BetterCoroutines: runs coroutines on a hidden runner object with the engine's own coroutines.
using System.Collections;
using UnityEngine;

namespace Archon.SwissArmyLib.Coroutines
{
    public static class BetterCoroutines
    {
        private static Runner s_Runner;
        private static int s_LastId;

        public static int Start(IEnumerator enumerator)
        {
            if (s_Runner == null)
            {
                s_Runner = new GameObject("BetterCoroutines").AddComponent<Runner>();
            }
            int id = ++s_LastId;
            s_Runner.StartCoroutine(enumerator);
            return id;
        }

        internal static void ResetState()
        {
            s_Runner = null;
            s_LastId = 0;
        }

        private sealed class Runner : MonoBehaviour
        {
        }
    }
}
