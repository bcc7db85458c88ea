/*
 * Continue-offer settings: the wait time, the number bought this game, and the price and text of
 * each offer.
 */
using UnityEngine;

namespace DORLAVIA
{
    [System.Serializable]
    public class ContinueContent
    {
        public int Price;
        public string Content;
    }

    public class ContinueConfig : ScriptableObject
    {
        public float TimeWait;
        // Continues bought in the current game.
        public int Count;
        public ContinueContent[] Contents;
    }
}
