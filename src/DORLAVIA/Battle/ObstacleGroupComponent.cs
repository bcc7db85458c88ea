using UnityEngine;

namespace DORLAVIA.Battle
{
    /// <summary>
    /// A group of obstacles, its children, that answers for a hit on any of them.
    /// </summary>
    public class ObstacleGroupComponent : MonoBehaviour
    {
        private void OnEnable()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Components.MapObstacleGroup.Add(transform.GetChild(i).gameObject.GetInstanceID(), this);
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Components.MapObstacleGroup.Remove(transform.GetChild(i).gameObject.GetInstanceID());
            }
        }

        /// <summary>
        /// Plays the hit effect of the obstacle that was hit.
        /// </summary>
        public void OnObstacleHit(int ballObjID, int hitObjID)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject obstacle = transform.GetChild(i).gameObject;
                if (obstacle.GetInstanceID() == hitObjID)
                {
                    HitEffect hitEffect = obstacle.GetComponent<HitEffect>();
                    if (hitEffect != null)
                    {
                        hitEffect.OnHit();
                    }
                }
            }
        }
    }
}
