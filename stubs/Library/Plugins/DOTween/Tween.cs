// Stand-in for the DOTween tween library: tweens, tweeners and sequences that interpolate frame by frame.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal bool active = true;
        internal object id;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;
        internal TweenCallback onComplete;
        internal Sequence owner;
        internal bool started;
        private double m_Elapsed;

        internal Tween()
        {
            DOTween.Add(this);
        }

        /// <summary>
        /// Kill here takes no argument, unlike DOTween's Kill(bool complete = false), so a tween
        /// can't be jumped to its end as it is killed.
        /// </summary>
        public void Kill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            DOTween.Remove(this);
            OnKilled();
        }

        public bool IsPlaying()
        {
            return active && (owner == null || owner.IsPlaying());
        }

        internal abstract float Duration { get; }

        internal bool Endless
        {
            get { return loops < 0; }
        }

        // Time of all loops; an endless tween counts one loop here (as a child of a sequence).
        internal double Length
        {
            get { return Endless ? Duration : (double)Duration * loops; }
        }

        internal abstract bool TargetDestroyed { get; }

        protected abstract void Capture();

        // position: eased progress of the current loop (0 start .. 1 end; Incremental adds the loop number).
        protected abstract void Apply(float position, int loop);

        protected virtual void OnKilled()
        {
        }

        // One frame of a tween that is not owned by a sequence.
        internal void Advance(float deltaTime)
        {
            if (TargetDestroyed)
            {
                Kill();
                return;
            }
            m_Elapsed += deltaTime;
            bool done = Duration <= 0f || (!Endless && m_Elapsed >= Length - 1e-5);
            Goto(done ? Length : m_Elapsed);
            if (done && active)
            {
                Kill();
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        // Puts the tween at time (0 .. Length); the start value is taken the first time.
        internal void Goto(double time)
        {
            if (!started)
            {
                started = true;
                Capture();
            }
            float d = Duration;
            int loop;
            double p;
            if (d <= 0f)
            {
                loop = Endless ? 0 : loops - 1;
                p = 1;
            }
            else if (!Endless && time >= (double)d * loops)
            {
                loop = loops - 1;
                p = 1;
            }
            else
            {
                loop = (int)Math.Floor(time / d);
                p = Math.Min(1, Math.Max(0, (time - (double)loop * d) / d));
            }
            float position;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                position = Easing.Evaluate(ease, (float)(1 - p));
            }
            else
            {
                position = Easing.Evaluate(ease, (float)p);
                if (loopType == LoopType.Incremental)
                {
                    position += loop;
                }
            }
            Apply(position, loop);
        }
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object m_Target;
        private readonly float m_Duration;
        private readonly Action m_Capture;
        private readonly Action<float> m_Apply;

        // capture reads the start value; apply sets the value at a progress (unclamped lerp from start to end).
        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Capture = capture;
            m_Apply = apply;
        }

        internal override float Duration
        {
            get { return m_Duration; }
        }

        internal override bool TargetDestroyed
        {
            get { return m_Target == null; }
        }

        protected override void Capture()
        {
            m_Capture();
        }

        protected override void Apply(float position, int loop)
        {
            m_Apply(position);
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> m_Children = new List<Tween>();

        internal Sequence()
        {
        }

        // The appended tween is owned by the sequence and plays after the ones before it.
        public Sequence Append(Tween tween)
        {
            if (tween != null && tween.active && tween.owner == null)
            {
                DOTween.Remove(tween);
                tween.owner = this;
                m_Children.Add(tween);
            }
            return this;
        }

        internal override float Duration
        {
            get
            {
                double total = 0;
                foreach (Tween child in m_Children)
                {
                    total += child.Length;
                }
                return (float)total;
            }
        }

        internal override bool TargetDestroyed
        {
            get
            {
                foreach (Tween child in m_Children)
                {
                    if (child.TargetDestroyed)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        protected override void Capture()
        {
        }

        // Children before the current one are at their end, later ones already started go back to
        // their start, and the current one is placed inside its own time.
        protected override void Apply(float position, int loop)
        {
            if (m_Children.Count == 0)
            {
                return;
            }
            if (loopType == LoopType.Incremental)
            {
                position -= loop;
            }
            double total = Duration;
            double time = Math.Min(1, Math.Max(0, position)) * total;
            int current = m_Children.Count - 1;
            double offset = 0;
            double currentOffset = total - m_Children[current].Length;
            for (int i = 0; i < m_Children.Count; i++)
            {
                double length = m_Children[i].Length;
                if (time < offset + length)
                {
                    current = i;
                    currentOffset = offset;
                    break;
                }
                offset += length;
            }
            for (int i = m_Children.Count - 1; i > current; i--)
            {
                if (m_Children[i].started)
                {
                    m_Children[i].Goto(0);
                }
            }
            for (int i = 0; i < current; i++)
            {
                m_Children[i].Goto(m_Children[i].Length);
            }
            m_Children[current].Goto(time - currentOffset);
        }

        protected override void OnKilled()
        {
            foreach (Tween child in m_Children)
            {
                child.active = false;
            }
        }
    }
}
