// Stand-in for the engine's Transform and RectTransform (not the engine): positions add up without rotation or scale.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Vector3 m_Euler;

        internal Transform() { }

        internal List<Transform> Siblings => m_Parent is null ? EngineHost.s_Roots : m_Parent.m_Children;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;

        public Transform GetChild(int index) =>
            index >= 0 && index < m_Children.Count ? m_Children[index] : throw new UnityException("Transform child out of bounds");

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            for (Transform t = parent; t is not null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent would make " + name + " its own ancestor.");
                    return;
                }
            }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 world = position;
            Siblings.Remove(this);
            m_Parent = parent;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (wasActive != m_GameObject.activeInHierarchy)
            {
                EngineHost.ActivationChanged(m_GameObject, !wasActive);
            }
        }

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.position + m_LocalPosition;
            set => m_LocalPosition = m_Parent is null ? value : value - m_Parent.position;
        }

        // Kept in [0, 360) like the engine reports them.
        public Vector3 eulerAngles
        {
            get => m_Euler;
            set => m_Euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        /// <summary>
        /// The angles are added to each Euler component and wrapped. Unity instead composes a
        /// rotation about the local axes, so the results differ once more than one axis is turned.
        /// </summary>
        public void Rotate(Vector3 eulers) => eulerAngles = m_Euler + eulers;

        private static float Wrap(float angle) => (angle % 360f + 360f) % 360f;
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta;
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        /// <summary>
        /// Only sizeDelta and pivot make up the rect here, as if all anchors met at one point; in
        /// Unity the rect also stretches with the parent when the anchors are apart.
        /// </summary>
        public Rect rect => new Rect(-m_SizeDelta.x * m_Pivot.x, -m_SizeDelta.y * m_Pivot.y, m_SizeDelta.x, m_SizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                if (m_SizeDelta == value)
                {
                    return;
                }
                m_SizeDelta = value;
                foreach (Component c in m_GameObject.m_Components.ToArray())
                {
                    if (c is UIBehaviour ui && ui.m_EnableSent)
                    {
                        ui.DimensionsChanged();
                    }
                }
            }
        }
    }
}
