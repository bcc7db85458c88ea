/*
 * Asset with the star-clear tween's duration and easing curve.
 */
using DG.Tweening;
using UnityEngine;

namespace DORLAVIA
{
    public class EffectConfig : ScriptableObject
    {
        public float StarClearTime;
        public Ease StarClearCurve;
    }
}
