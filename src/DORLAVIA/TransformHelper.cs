using UnityEngine;

namespace DORLAVIA
{
    public static class TransformHelper
    {
        /// <summary>
        /// The scale at which the sprite covers worldSize exactly, e.g. a 2x1 sprite fit to 4x4
        /// gives (2, 4, 1).
        /// </summary>
        public static Vector3 GetScaleSpriteFit(Sprite sprite, Vector2 worldSize)
        {
            Vector3 spriteSize = sprite.bounds.size;
            return new Vector3(worldSize.x / spriteSize.x, worldSize.y / spriteSize.y, 1f);
        }
    }
}
