/*
 * When it starts, places the object horizontally just outside the orthographic camera's view, on
 * the left or right. Its inner edge touches the screen edge, with m_Width taken as the object's
 * width.
 */
using UnityEngine;
namespace DORLAVIA
{
    public class AnchorByCamera : MonoBehaviour
    {
        enum Anchor
        {
            Left,
            Right
        }

        [SerializeField] private Camera     m_Camera;
        [SerializeField] private float      m_Width;
        [SerializeField] private Anchor     m_Anchor;

        // Start is called before the first frame update
        void Start()
        {
            float X = 0f;

            // This is the half-width of the visible area. An orthographicSize of 5 and an aspect
            // of 1.6 give 8.
            float farEdge = m_Camera.orthographicSize * m_Camera.aspect;

            switch(m_Anchor)
            {
                case Anchor.Left:
                    // With the camera at x 0, farEdge 8 and m_Width 2, X is -9, so the right edge
                    // sits at -8.
                    X =  m_Camera.transform.position.x - farEdge - m_Width * 0.5f;
                    break;
                case Anchor.Right:
                    X = m_Camera.transform.position.x + farEdge + m_Width * 0.5f;
                    break;
            }

            var pos = transform.position;
            pos.x = X;
            transform.position = pos;
        }
        
    }
}
