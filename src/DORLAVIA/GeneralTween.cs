/*
 * Static helpers that build DOTween tweens and a count-up coroutine for UI effects. SetConfig must
 * run before TweeningStarClear, which takes its duration and curve from the stored EffectConfig;
 * the other tweens use fixed values. Each tween is marked non-recyclable, so DOTween does not
 * reuse the instance once it ends.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Archon.SwissArmyLib.Coroutines;
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class GeneralTween
    {
        private static EffectConfig s_EffectConfig;

        public static int StartTween(IEnumerator ieNumerator)
        {
            return BetterCoroutines.Start(ieNumerator);
        }

        public static void SetConfig(EffectConfig config)
        {
            s_EffectConfig = config;
        }

        public static Tween TweeningStarClear(Transform star)
        {
            star.localScale = Vector3.zero;
            return star.DOScale(Vector3.one, s_EffectConfig.StarClearTime).SetEase(s_EffectConfig.StarClearCurve).SetRecyclable(false);
        }

        public static IEnumerator TweenTextCountUp(Text text, int start, int target, float time, int updatePerSec)
        {
            // Waits run in real time, so counting goes on when Time.timeScale is 0. The step per
            // tick is at least 1; for example, 0 to 300 over 2 s at 30 updates per second gives
            // 300 / 2 / 30 = 5 per tick, about 60 ticks.
            float stepTime = 1f / updatePerSec;
            var wait = new WaitForSecondsRealtime(stepTime);
            int speed =(int)((target - start) / time / updatePerSec);
            speed = Mathf.Max(speed, 1);
            Debug.Log("time start:" + Time.realtimeSinceStartup);
            int value = start;
            // The value can step past target, so the last line always writes the exact target; if
            // start is already at or above target, only that line runs.
            while (value < target)
            {
                wait.waitTime = stepTime;
                text.text = value.ToString();
                value = value + speed;
                yield return wait;
            }
            Debug.Log("time end:" + Time.realtimeSinceStartup);
            text.text = target.ToString();
        }

        public static Tween TweeningButton(RectTransform button, Vector3 startScale)
        {
            button.localScale = startScale;
            Vector3 targetScale = Vector2.one * 1.1f;
            // Yoyo loops run int.MaxValue times, so the pulse between startScale and 1.1 goes on
            // until the tween is killed.
            return button.DOScale(targetScale, 0.3f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.InQuad).SetRecyclable(false);
        }

        public static Tween TweeningReward(RectTransform reward, float startYPos)
        {
            // Start pos
            Vector2 startPos = reward.anchoredPosition;
            startPos.y = startYPos;
            reward.anchoredPosition = startPos;

            float targetYPos = startYPos + 10f;
            // Bobs the reward 10 units up and back, with the same endless loop count.
            return reward.DOAnchorPosY(targetYPos, 0.5f).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(Ease.OutQuad).SetRecyclable(false);
        }

        public static Tween TweeningFail(RectTransform failImg)
        {
            failImg.localScale = Vector3.one;
            Vector3 targetScale = Vector2.one * 1.5f;
            // Two yoyo loops grow the image to 1.5x and bring it back to 1x once, taking 1 s in
            // total.
            return failImg.DOScale(targetScale, 0.5f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutExpo).SetRecyclable(false);
        }

        public static Tween TweeningClear(RectTransform clearImg)
        {
            clearImg.localScale = Vector3.one;
            Vector3 targetScale = Vector2.one * 1.2f;
            // Four yoyo loops of 0.3 s grow the image to 1.2x and back twice, taking 1.2 s in
            // total.
            return clearImg.DOScale(targetScale, 0.3f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear).SetRecyclable(false);
        }
    }
}
