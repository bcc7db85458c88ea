/*
 * Each OnFire resets the scale to (10, 1) and tweens Y to 0 over m_Time while X stays at 10.
 * Firing again mid-tween kills the running tween and restarts it.
 */
using UnityEngine;
using DG.Tweening;
namespace DORLAVIA
{
    public class LaserH : MonoBehaviour
    {
        Tweener m_Tween;
        Vector3 m_StartScale = new Vector3(10,1);
        Vector3 m_DesScale = new Vector3(10, 0);
        public float m_Time = 0.5f;

        public void OnFire()
        {
            if(m_Tween != null && m_Tween.IsPlaying())
            {
                m_Tween.Kill();
                m_Tween = null;
            }
            transform.localScale = m_StartScale;
            m_Tween = transform.DOScale(m_DesScale, m_Time);
        }
    }
}
