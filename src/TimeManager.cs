/*
 * Runs a temporary time-scale effect. Time.timeScale follows a curve for a duration in real time,
 * then normal time is restored. Only one shift runs at a time, and isScaling is exposed so callers
 * such as the scene reset can wait for it. Init must be called first, so the normal physics step
 * can be restored when a shift ends.
 */
using UnityEngine;
using System.Collections;

namespace ZalbeTix
{
    public class TimeManager : MonoBehaviour
    {
        /// <summary>
        /// Physics step captured at Init and restored when a shift ends; slowFixedTimeScale
        /// replaces it during a shift.
        /// </summary>
        private float standardFixedTimeScale;
        public float slowFixedTimeScale;
        private bool isScaling;
        
        public bool IsPlayingTimeShiftEffect()
        {
            return this.isScaling;
        }

        public void Init()
        {
            this.standardFixedTimeScale = Time.fixedDeltaTime;
        }

        internal class TimeScaleShiftData
        {
            public float duration;
            public AnimationCurve scaleCurve;

            public TimeScaleShiftData(float duration, AnimationCurve scaleCurve)
            {
                this.duration = duration;
                this.scaleCurve = scaleCurve;
            }
        }

        public void StartTimeScaleShift(float duration, AnimationCurve scaleCurve)
        {
            // Requests made during a running shift are ignored rather than queued.
            if( !this.isScaling )
            {
                this.StartCoroutine( "TimeScaleShift", new TimeScaleShiftData( duration, scaleCurve ) );
            }
        }

        IEnumerator TimeScaleShift(TimeScaleShiftData data)
        {
            this.isScaling = true;
            Time.fixedDeltaTime = this.slowFixedTimeScale;
            // Unscaled time keeps the duration in real seconds while the curve slows game time.
            // For example, a 1-second shift samples the curve at 0.5 half a real second in.
            float timeStarted = Time.unscaledTime;

            while( (Time.unscaledTime - timeStarted) < data.duration )
            {
                Time.timeScale = data.scaleCurve.Evaluate( (Time.unscaledTime - timeStarted) / data.duration );
                yield return null;
            }
            
            Time.timeScale = 1f;
            this.isScaling = false;
            Time.fixedDeltaTime = this.standardFixedTimeScale;

            yield break;
        }
    }
}
