/*
 * Keeps one component per object id for each of two component kinds, with static maps that are
 * shared across the whole playfield. Adding again under an existing id replaces the component. Get
 * throws when the id is absent, so test with IsContain first. GetArrayObjID returns a copied
 * array, so callers can remove entries while walking it.
 */
using System.Collections.Generic;

namespace DORLAVIA.Battle
{
    /// <summary>
    /// The playfield's components, each registered under the instance id of the object it serves.
    /// </summary>
    public static class Components
    {
        public static readonly ComponentMap<ObstacleGroupComponent> MapObstacleGroup = new ComponentMap<ObstacleGroupComponent>();
        public static readonly ComponentMap<RotateComponent> MapRotate = new ComponentMap<RotateComponent>();
    }

    public class ComponentMap<T>
    {
        private readonly Dictionary<int, T> m_Map = new Dictionary<int, T>();

        public void Add(int objID, T component)
        {
            m_Map[objID] = component;
        }

        public void Remove(int objID)
        {
            m_Map.Remove(objID);
        }

        public bool IsContain(int objID)
        {
            return m_Map.ContainsKey(objID);
        }

        public T Get(int objID)
        {
            return m_Map[objID];
        }

        public int[] GetArrayObjID()
        {
            return new List<int>(m_Map.Keys).ToArray();
        }
    }
}
