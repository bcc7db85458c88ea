// Stand-in for the DOTween tween library: the static entry point and the tween list the frame loop advances.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        public static DG.Tweening.Sequence Sequence()
        {
            return new DG.Tweening.Sequence();
        }

        // Kills every running tween (not those owned by a sequence) whose id equals id.
        public static int Kill(object id)
        {
            int count = 0;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.active && Equals(tween.id, id))
                {
                    tween.Kill();
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween tween)
        {
            s_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            s_Tweens.Remove(tween);
        }

        // Called once per frame by the engine's frame loop; tweens run on scaled time.
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            if (s_Tweens.Count == 0)
            {
                return;
            }
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.active && tween.owner == null)
                {
                    // A failing tween (or its OnComplete) is killed and logged; the others still run this frame.
                    try
                    {
                        tween.Advance(deltaTime);
                    }
                    catch (Exception e)
                    {
                        tween.Kill();
                        Debug.LogError(e);
                    }
                }
            }
        }

        internal static void ResetState()
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                tween.active = false;
            }
            s_Tweens.Clear();
        }
    }
}
