/*
 * On its first Play, caches the sprite renderer and one renderer per child, then rescales the
 * object to the camera's width while keeping its aspect ratio. Each Play activates the object and
 * starts an endless yoyo colour tween on the main sprite. It also starts a coroutine that begins
 * looping fade sequences on the children one after another. Every tween is tagged with its
 * object's instance ID, which is how Stop kills them before deactivating. Stop returns early until
 * Play has run at least once, because m_Render is still null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EasyButtons;
namespace DORLAVIA
{
    public class AlarmEffect : MonoBehaviour
    {
        [SerializeField] private Color m_AlertColor;
        [SerializeField] private Color m_AlertColorFade;
        [SerializeField] private float m_AlertTime;
        [SerializeField] private Ease m_AlertEase;
        [SerializeField] private Color m_SubAlertColor;
        [SerializeField] private Color m_SubAlertColorFade;
        [SerializeField] private float m_SubAlertTime;
        [SerializeField] private Ease m_SubAlertEase;
        private SpriteRenderer m_Render;
        private SpriteRenderer[] m_SubRenders;
        [Button]
        public void Play()
        {
            // A null m_Render marks the first call, so the caching and rescaling happen only once.
            if(m_Render == null)
            {
                m_Render = gameObject.GetComponent<SpriteRenderer>();
                m_SubRenders = new SpriteRenderer[transform.childCount];
                for(int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    m_SubRenders[i] = child.gameObject.GetComponent<SpriteRenderer>();
                }
                // Keeps the y/x scale ratio. A scale of (2, 1) gives 0.5, so whatever X fits the
                // screen width, Y becomes half of it.
                float originRatio = transform.localScale.y / transform.localScale.x;
                float screenWidth = CameraHelper.MainCamWidth;
                float imgWorldHeight = transform.localScale.y * m_Render.bounds.size.y;
                Vector2 imgWorldSize = new Vector2(screenWidth, imgWorldHeight);
                Vector3 newScale = TransformHelper.GetScaleSpriteFit(m_Render.sprite, imgWorldSize);
                // Replaces the fitted height, so only the width follows the screen and the
                // original proportions stay.
                newScale.y = newScale.x * originRatio;
                transform.localScale = newScale;
            }
            gameObject.SetActive(true);
            m_Render.color = m_AlertColor;
            m_Render.DOColor(m_AlertColorFade, m_AlertTime).SetId(gameObject.GetInstanceID())
                .SetEase(m_AlertEase).SetLoops(-1, LoopType.Yoyo);
            StartCoroutine(IEStartPlay());   
        }

        IEnumerator IEStartPlay()
        {
            // The stagger is split evenly across the children. With m_SubAlertTime 1 and 4
            // children, each child starts 0.25 s after the previous one.
            float subDelayTime = m_SubAlertTime / transform.childCount;
            WaitForSeconds wait = new WaitForSeconds(subDelayTime);
            for(int i = 0; i < transform.childCount; i++)
            {
                var seq = DOTween.Sequence();
                m_SubRenders[i].color = m_SubAlertColorFade;
                // Each child fades from the fade colour's alpha up to the alert alpha and back,
                // looping forever. Only alpha is tweened; the RGB comes from m_SubAlertColorFade,
                // which is set once just before.
                seq.Append(m_SubRenders[i].DOFade(m_SubAlertColor.a, m_SubAlertTime)).Append(m_SubRenders[i].DOFade(m_SubAlertColorFade.a, m_SubAlertTime))
                    .SetEase(m_SubAlertEase).SetId(m_SubRenders[i].gameObject.GetInstanceID()).SetLoops(-1);
                seq.Play();
                yield return wait;
            }
        }

        [Button]
        public void Stop()
        {
            if(m_Render == null)
            {
                return;
            }
            // Stopping the coroutine first prevents any child sequence from starting after Stop.
            StopAllCoroutines();
            DOTween.Kill(m_Render.gameObject.GetInstanceID());
            for (int i = 0; i < transform.childCount; i++)
            {
                DOTween.Kill(m_SubRenders[i].gameObject.GetInstanceID());
            }
            gameObject.SetActive(false);
        }
    }
}
