using UnityEngine;

namespace DORLAVIA.Battle
{
    /// <summary>
    /// An obstacle that turns around its own z axis; the ObstacleController turns it each fixed step
    /// while it is registered.
    /// </summary>
    public class RotateComponent : MonoBehaviour
    {
        // Degrees per second.
        public float Speed;
        public bool IsClockwise;

        public Transform Transform
        {
            get { return transform; }
        }

        private void OnEnable()
        {
            Components.MapRotate.Add(gameObject.GetInstanceID(), this);
        }

        private void OnDisable()
        {
            Components.MapRotate.Remove(gameObject.GetInstanceID());
        }
    }
}
