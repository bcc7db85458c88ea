/*
 * Animates an Image fill from a current value toward a target, so that each raise of the target
 * takes about m_TimeFx seconds, and fires registered callbacks once when the value passes their
 * thresholds. The owner calls Init and SetMaxNumber, then drives ProgressFixedUpdate every fixed
 * step, with IncreaseToNumber setting new targets. Each threshold has a pending entry and a spent
 * entry; firing moves its action from pending to spent, and ResetCallback moves it back.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class IncreaseProgress
    {
        private int m_MaxNumber;
        private int m_TargetNumber;
        private float m_CurrentNumber;
        /// <summary>
        /// Seconds an increase should take; it stays 1 until Init sets it.
        /// </summary>
        private float m_TimeFx = 1f;
        private float m_SpeedIncre;
        private Image m_ProgressBar;

        /// <summary>
        /// Pending callbacks keyed by threshold; a null Callback here means it has already fired.
        /// </summary>
        private Dictionary<int, IncreaseProgressCallback> m_DictCallback;
        /// <summary>
        /// Keeps each fired action so ResetCallback can rearm it; null means the threshold is still
        /// pending.
        /// </summary>
        private Dictionary<int, IncreaseProgressCallback> m_DictUsedCallback;
        /// <summary>
        /// Registration order used for iteration; a repeated threshold is listed twice, while the
        /// dictionaries keep only the latest callback.
        /// </summary>
        private List<int> m_DictKeyList;

        public void Init(Image progressBar, float timeFx)
        {
            m_ProgressBar = progressBar;
            m_TimeFx = timeFx;
        }

        public void SetMaxNumber(int maxNum)
        {
            m_MaxNumber = maxNum;
        }

        public void InitCallback(int conditionValue, System.Action callback)
        {
            if (m_DictKeyList == null)
            {
                m_DictKeyList = new List<int>();
            }

            if (m_DictCallback == null)
            {
                m_DictCallback = new Dictionary<int, IncreaseProgressCallback>();
                m_DictUsedCallback = new Dictionary<int, IncreaseProgressCallback>();
            }

            IncreaseProgressCallback callbackEntry = new IncreaseProgressCallback();
            callbackEntry.Callback = callback;
            m_DictCallback[conditionValue] = callbackEntry;

            IncreaseProgressCallback usedEntry = new IncreaseProgressCallback();
            usedEntry.Callback = null;
            m_DictUsedCallback[conditionValue] = usedEntry;

            m_DictKeyList.Add(conditionValue);
        }

        public void ClearAllCallback()
        {
            if (m_DictCallback != null)
            {
                m_DictCallback.Clear();
                m_DictUsedCallback.Clear();
            }

            if (m_DictKeyList != null)
            {
                m_DictKeyList.Clear();
            }
        }

        public void ProgressFixedUpdate()
        {
            if (m_CurrentNumber < m_TargetNumber)
            {
                // Speed is in units per second. Example: going from 0 to 50 with m_TimeFx 1 gives
                // speed 50, so with 0.02 s fixed steps the value rises by 1 per step and reaches
                // 50 after 50 steps.
                float increUnit = m_SpeedIncre * Time.fixedDeltaTime;
                m_CurrentNumber = m_CurrentNumber + increUnit;
                // Prevent buggy
                m_CurrentNumber = Mathf.Min(m_CurrentNumber, m_TargetNumber);

                // Fill is value over maximum; 25 of 100 gives 0.25.
                m_ProgressBar.fillAmount = m_CurrentNumber / m_MaxNumber;

                // Check callback
                if (m_DictKeyList != null)
                {
                    // Thresholds are checked only while the value is still rising, so a threshold
                    // already reached when it is registered fires on the next rising step.
                    for (int i = 0; i < m_DictKeyList.Count; i++)
                    {
                        int conditionValue = m_DictKeyList[i];
                        if (m_CurrentNumber >= conditionValue)
                        {
                            if (m_DictCallback[conditionValue].Callback != null)
                            {
                                m_DictCallback[conditionValue].Callback();

                                // The action moves to the spent entry and the pending one is
                                // cleared, so it fires only once until it is rearmed.
                                m_DictUsedCallback[conditionValue].Callback = m_DictCallback[conditionValue].Callback;
                                m_DictCallback[conditionValue].Callback = null;
                            }
                        }
                    }
                }  
            }
        }

        public void ResetCallback(int currentNumber)
        {
            // Rearms only thresholds strictly above currentNumber that have fired. Example: with
            // thresholds 30 and 60 both fired, ResetCallback(40) rearms 60 only. Needs
            // InitCallback to have run at least once, because m_DictKeyList is created there.
            for (int i = 0; i < m_DictKeyList.Count; i++)
            {
                int conditionValue = m_DictKeyList[i];
                if (currentNumber < conditionValue)
                {
                    if (m_DictUsedCallback[conditionValue].Callback != null)
                    {
                        m_DictCallback[conditionValue].Callback = m_DictUsedCallback[conditionValue].Callback;
                        m_DictUsedCallback[conditionValue].Callback = null;
                    }
                }
            }
        }

        public void ResetProgress()
        {
            m_CurrentNumber = 0;
            m_TargetNumber = 0;
            m_SpeedIncre = 0;
            m_ProgressBar.fillAmount = 0;
        }
        
        public void ResetProgress(int currentNumber)
        {
            // Jumps straight to the value with no animation and fires no callbacks; the 1f factor
            // below forces float division.
            m_CurrentNumber = currentNumber;
            m_TargetNumber = currentNumber;
            m_SpeedIncre = 0;
            m_ProgressBar.fillAmount = 1f * currentNumber / m_MaxNumber;
        }

        public void IncreaseToNumber(int target)
        {
            // The target only moves up; a lower or equal target is ignored. Speed is recomputed
            // from the current value, so a raise during an animation still ends m_TimeFx seconds
            // later: at 40, raising the target to 80 with m_TimeFx 1 gives speed 40.
            if (target > m_TargetNumber)
            {
                m_TargetNumber = target;
                m_SpeedIncre = (m_TargetNumber - m_CurrentNumber) / m_TimeFx;
            }
        }
    }

    /// <summary>
    /// A mutable holder, so a stored action can be cleared or swapped in place without replacing
    /// the dictionary entry.
    /// </summary>
    public class IncreaseProgressCallback
    {
        public System.Action Callback;
    }
}
