/*
 * Store item asset: id, name, price and the rubies and skills it grants.
 */
using UnityEngine;

namespace DORLAVIA
{
    public class IapItem : ScriptableObject
    {
        public string Id;
        public string Name;
        public float Price;
        public int Ruby;
        public int Lightning;
        public int AddBall;
        public int Undo;
    }
}
