/*
 * Asset holding a ball's speed, size, ball count and price.
 */
using UnityEngine;

namespace DORLAVIA
{
    public class BallInfo : ScriptableObject
    {
        public float Speed;
        public float Size;
        public int BallCount;
        public int Price;
    }
}
