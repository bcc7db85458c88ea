/*
 * Moves this object so that its BoxCollider2D sits flush against one side of the play-area
 * BoxCollider2D, just outside it. Sizes and offsets on both colliders are scaled only by their own
 * transform's local scale. Repositioning happens only when UpdatePlayArea is called.
 */
using UnityEngine;

namespace DORLAVIA
{
    [ExecuteInEditMode]
    public class AnchorByPlayArea : MonoBehaviour
    {
        enum Anchor
        {
            Left,
            Right,
            Top,
            Bottom
        }

        [SerializeField] private BoxCollider2D          m_PlayArea;
        [SerializeField] private Anchor                 m_Anchor;
        
        /// <summary>
        /// Scales each axis by localScale. Parent scale and rotation are not taken into account.
        /// </summary>
        private Vector2 GetTrueSize(Vector2 boxSize, Vector2 scale)
        {
            return new Vector2(boxSize.x * scale.x, boxSize.y * scale.y);
        }

        private Vector2 GetTrueOffset(Vector2 boxOffset, Vector2 scale)
        {
            return new Vector2(boxOffset.x * scale.x, boxOffset.y * scale.y);
        }
        
        public void UpdatePlayArea()
        {
            var offset = GetTrueOffset(m_PlayArea.offset, m_PlayArea.transform.localScale);

            // X and Y start at the world centre of the play area, including its collider offset.
            float X = m_PlayArea.transform.position.x + offset.x;
            float Y = m_PlayArea.transform.position.y + offset.y;
            
            var areaSize = GetTrueSize(m_PlayArea.size, m_PlayArea.transform.localScale);
            
            
            var collider = GetComponent<BoxCollider2D>();
            var colliderSize = GetTrueSize(collider.size, transform.localScale);
            
            // Update position
            switch (m_Anchor)
            {
                case Anchor.Left:
                    // With the area centred at x 0, an area width of 10 and a collider width of 2,
                    // X is -6. The collider's right edge then lands on the area's left edge at -5.
                    X = X - areaSize.x * 0.5f - colliderSize.x * 0.5f;
                    break;
                case Anchor.Right:
                    X = X + areaSize.x * 0.5f + colliderSize.x * 0.5f;
                    break;
                case Anchor.Top:
                    // Top and Bottom change only Y, and Left and Right change only X, so the other
                    // axis stays at the area's centre.
                    Y = Y + areaSize.y * 0.5f + colliderSize.y * 0.5f;
                    break;
                case Anchor.Bottom:
                    Y = Y - areaSize.y * 0.5f - colliderSize.y * 0.5f;
                    break;
                default:
                    break;
            }
            
            
            var colliderOffset = GetTrueOffset(collider.offset, transform.localScale);
            

            // Subtracting the scaled collider offset puts the collider's centre, not the transform
            // pivot, at (X, Y).
            transform.position = new Vector2(X, Y) - colliderOffset;
        }
    }
}
