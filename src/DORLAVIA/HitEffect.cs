/*
 * On each hit, flashes the shadow sprite on the first child. It resets the sprite's scale to 1,
 * sets its alpha to fadeShadow, tweens the scale to scaleDes over time, and then makes it
 * transparent. Hits that arrive while a tween is running are ignored.
 */
using UnityEngine;
using DG.Tweening;
using EasyButtons;
namespace DORLAVIA
{
    public class HitEffect : MonoBehaviour
    {
        SpriteRenderer shadowRenderer;
        Vector3 desScaleVec;
        public float scaleDes;
        public float time;
        public float fadeShadow;
        private bool isTweening;
        private Color desColor;

        

        void Init()
        {
            shadowRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            // The target colour is captured once, from the initial colour with alpha set to 0, so
            // the RGB stays as it was at the first hit.
            desColor = shadowRenderer.color;
            desColor.a = 0;
            isTweening = false;
        }
        [Button]
        public void OnHit()
        {
            if(isTweening)
            {
                return;
            }
            if(shadowRenderer == null)
            {
                Init();
            }
            isTweening = true;
            // The two-argument constructor leaves Z at 0, so the scale tween also drives Z to 0.
            desScaleVec = new Vector3(scaleDes,scaleDes);
            shadowRenderer.transform.localScale = Vector3.one;
            Color color = shadowRenderer.color;
            color.a = fadeShadow;
            shadowRenderer.color = color;
            shadowRenderer.transform.DOScale(desScaleVec,time).OnComplete(()=>{
                isTweening = false;
                shadowRenderer.color = desColor;
            });
        }
    }
}
