/*
 * Drives the panel that offers a continue. It shows the price and text of the current offer, picks
 * the matching icon and title, and can run a countdown that drains a circular fill and then
 * invokes a callback. Init resolves the child references, stores the config, the callback and the
 * variant, and starts an endless pulse and bob on the bomb. StartCount restarts the countdown only
 * when the variant is 0. StopCount cancels it without invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace DORLAVIA
{
    public class ContinueCount : MonoBehaviour
    {
        private Image m_CircleCount;
        private float m_TimeCount;
        private Coroutine m_TimeCountCorou;
        private System.Action m_AfterCountCallback;
        private Text m_Price;
        private Text m_Content;
        private ContinueConfig m_Config;
        RectTransform m_Bomb;
        GameObject[] m_Icons;
        GameObject[] m_Titles;
        private int m_ABTestContinue;

        public void Init(ContinueConfig config, System.Action afterCountCallback, int abContinue)
        {
            Transform des = transform.GetChild(0);
            m_CircleCount = des.GetChild(2).GetChild(0).GetChild(0).GetComponent<Image>();
            m_Price = des.GetChild(3).GetChild(1).GetChild(1).GetComponent<Text>();
            m_Bomb = des.GetChild(2).GetChild(0).GetChild(1).GetComponent<RectTransform>();
            m_TimeCount = config.TimeWait;

            m_Content = des.GetChild(2).GetChild(1).GetComponent<Text>();
            // There are three icons under child 2 (from index 2 on) and three titles under child
            // 1.
            m_Icons = new GameObject[3];
            m_Titles = new GameObject[3];
            for(int i = 0; i < m_Icons.Length; i++)
            {
                m_Icons[i] = des.GetChild(2).GetChild(2 + i).gameObject;
            }
            for (int i = 0; i < m_Titles.Length; i++)
            {
                m_Titles[i] = des.GetChild(1).GetChild(i).gameObject;
            }

            m_ABTestContinue = abContinue;
            m_Config = config;
            m_AfterCountCallback = afterCountCallback;
            m_Bomb.localScale = Vector3.one;
            Vector3 pulseScale = Vector3.one * 1.1f;
            // The scale pulses from 1 to 1.1 and back, 0.3 s each way. int.MaxValue loops make it
            // run for as long as the object lives.
            m_Bomb.DOScale(pulseScale, 0.3f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.InQuad);
            // The bob target is taken from the bomb's world position at the time Init runs, 0.1
            // units above it.
            float desY = m_Bomb.position.y + 0.1f;
            m_Bomb.DOMoveY(desY, 0.3f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.InQuad);
        }

        public void StartCount()
        {
            // Stopping first ensures that at most one countdown runs at a time.
            StopCount();
            if(m_ABTestContinue == 0)
            {
                m_TimeCountCorou = StartCoroutine(IE_StartCount());
            }
        }
        public void StopCount()
        {
            if(m_TimeCountCorou != null)
            {
                StopCoroutine(m_TimeCountCorou);
                m_TimeCountCorou = null;
            }
        }
        IEnumerator IE_StartCount()
        {
            float timeCount = m_TimeCount;
            while(timeCount > 0)
            {
                // The fill is the remaining fraction. With TimeWait 5 and 2 s elapsed, it is 3 / 5
                // = 0.6. If TimeWait is 0 or less, the loop is skipped and the callback runs at
                // once.
                var amount = timeCount / m_TimeCount;
                m_CircleCount.fillAmount = amount;
                timeCount -= Time.deltaTime;
                yield return null;
            }
            if(m_AfterCountCallback != null)
            {
                // Reached only when the countdown runs out. StopCount ends the coroutine before
                // this point.
                m_AfterCountCallback();
            }
        }

        /// <summary>
        /// The price and text come from the entry at m_Config.Count, not from continueCount.
        /// continueCount picks the icon and title only when the variant is 1, and it must be 0 to
        /// 2. Other variants show only title 1 and no icon.
        /// </summary>
        public void SetContinueContent(int continueCount)
        {
            m_Price.text = m_Config.Contents[m_Config.Count].Price.ToString();
            m_Content.text = m_Config.Contents[m_Config.Count].Content;
            for (int i = 0; i < m_Icons.Length; i++)
            {
                m_Icons[i].SetActive(false);
                m_Titles[i].SetActive(false);
            }
            if(m_ABTestContinue == 1)
            {
                m_Icons[continueCount].SetActive(true);
                m_Titles[continueCount].SetActive(true);
            }
            else
            {
                m_Titles[1].SetActive(true);
            }    
        }

        
    }
}
