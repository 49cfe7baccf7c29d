/*
 * Shows the blood supply as a number on a label every frame. It restarts a scale tween on the
 * sprite whenever the value rises. When Blink is called, it flashes the label's gradient toward
 * blinkColor. Init must run before the first Update, because Update reads the supply and Blink and
 * the rise check use the tweeners that Init stores.
 */
using ZalbeTix;
using System.Collections;
using ZalbeTix.UI;
using UnityEngine;

namespace ZalbeTix.UI
{
    public class BloodCounter : MonoBehaviour
    {
        private BloodSupply bloodSupply;
        public UILabel label;
        public UISprite sprite;

        private TweenScale spriteTweener;
        private TweenScale labelTweener;

        private Color baseTopColor;
        private Color baseBottomColor;
        public AnimationCurve blinkCurve;
        public Color blinkColor;
        public float blinkDuration;

        /// <summary>
        /// Starts at 0, so the first Update with a positive supply counts as a rise and plays the
        /// sprite tween.
        /// </summary>
        private float lastSupplyLevel;

        public void Init(BloodSupply supply)
        {
            bloodSupply = supply;
            spriteTweener = sprite.GetComponent<TweenScale>();
            labelTweener = label.GetComponent<TweenScale>();
            // The gradient colours are saved here so the blink can fade away from them and restore
            // them when it ends.
            baseTopColor = label.gradientTop;
            baseBottomColor = label.gradientBottom;
        }

        void Update()
        {
            label.text = bloodSupply.GetCurrent().ToString();
            // Only a rise plays the tween; a drop or an unchanged value just refreshes the label
            // text.
            if (lastSupplyLevel < bloodSupply.GetCurrent())
            {
                OnSupplyIncreased();
            }
            lastSupplyLevel = bloodSupply.GetCurrent();
        }

        void OnSupplyIncreased()
        {
            // Resetting before playing makes a rise during a running tween start it over from the
            // beginning.
            spriteTweener.ResetToBeginning();
            spriteTweener.PlayForward();
        }

        public void Blink()
        {
            labelTweener.ResetToBeginning();
            labelTweener.PlayForward();
            // Stopping running coroutines first ends any earlier blink, so only one coroutine
            // writes the gradient, and the new blink starts from the saved base colours.
            StopAllCoroutines();
            StartCoroutine("BlinkBloodDisplay");
        }

        private IEnumerator BlinkBloodDisplay()
        {
            float timeStarted = Time.time;
            while (Time.time - timeStarted < blinkDuration)
            {
                // Progress is elapsed time divided by blinkDuration, running from 0 to 1. For
                // example, with blinkDuration 0.5 and 0.25 s elapsed, the curve is read at 0.5,
                // and its value sets how far both gradient ends move toward blinkColor.
                float curveLevel = blinkCurve.Evaluate((Time.time - timeStarted) / blinkDuration);
                label.gradientTop = Color.Lerp(baseTopColor, blinkColor, curveLevel);
                label.gradientBottom = Color.Lerp(baseBottomColor, blinkColor, curveLevel);
                yield return null;
            }

            // The base colours are set exactly once the loop ends, so no tint from the last curve
            // sample remains. If blinkDuration is 0 or less, the loop never runs and only this
            // reset happens.
            label.gradientTop = baseTopColor;
            label.gradientBottom = baseBottomColor;
            yield break;
        }
    }
}
