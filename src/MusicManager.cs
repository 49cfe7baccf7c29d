/*
 * Plays background music through two AudioSources that crossfade whenever the track changes, and
 * can briefly duck the current track's volume along a curve. FadeInto swaps the two sources when
 * the current one already has a clip. It then starts the new clip silent on the current source and
 * ramps it up while the old one ramps down and stops. Each track change first stops any running
 * FadeInto by name, and each fade cancels any duck in progress.
 */
using UnityEngine;
using System.Collections;
using ZalbeTix;

namespace ZalbeTix
{
    public class MusicManager : MonoBehaviour
    {
        private BackgroundManager backgroundManager;

        /// <summary>
        /// Source the newest clip plays on. The two fields trade roles on each crossfade.
        /// </summary>
        public AudioSource currentSource;
        public AudioSource fadingFromSource;

        public GameObject titleScreen;
        public AudioClip titleScreenMusic;

        public float fadeDuration = 2.0f;

        public void Init(BackgroundManager backgroundManager)
        {
            this.backgroundManager = backgroundManager;

            bool playTitleScreenMusic = false;

            // Title music plays only when the title screen object is assigned and active at Init;
            // otherwise the current background's music starts.
            if( this.titleScreen && this.titleScreen.activeSelf )
            {
                playTitleScreenMusic = true;
            }

            if( playTitleScreenMusic )
            {
                this.StartCoroutine( "FadeInto", this.titleScreenMusic );
            }
            else
            {
                this.StartCoroutine( "FadeInto", this.backgroundManager.GetCurrent().music );   
            }
        }

        public void OnTitleScreenClose()
        {
            // Stopping by name interrupts a fade in progress. The new fade then swaps sources
            // again and fades out from the partly faded-in source.
            this.StopCoroutine("FadeInto");
            this.StartCoroutine( "FadeInto", this.backgroundManager.GetCurrent().music );
        }

        public void OnBackgroundTransition(AudioClip music)
        {
            this.StopCoroutine("FadeInto");
            this.StartCoroutine("FadeInto", music);
        }

        /// <summary>
        /// Bundles curve and duration because a coroutine started by name takes a single argument.
        /// </summary>
        internal class DuckMusicData
        {
            public AnimationCurve curve;
            public float duration;

            public DuckMusicData(AnimationCurve curve, float duration)
            {
                this.curve = curve;
                this.duration = duration;
            }
        }
        
        public void StartDuckMusicEvent(AnimationCurve volumeDuckCurve, float duration)
        {
            this.StartCoroutine("DuckMusic", new DuckMusicData(volumeDuckCurve, duration));
        }

        IEnumerator DuckMusic(DuckMusicData data)
        {
            float startTime = Time.time;
            
            // The curve is sampled at normalised time from 0 to 1. For example, with a duration of
            // 0.5, it is evaluated at 0.5 after 0.25 seconds.
            while( (Time.time - startTime) < data.duration )
            {
                this.currentSource.volume = data.curve.Evaluate( (Time.time - startTime) / data.duration );
                yield return null;
            }

            // Volume ends at full, whatever the curve's last value.
            this.currentSource.volume = 1f;
            
            yield break;
        }

        void CancelDuck()
        {
            StopCoroutine( "DuckMusic" );
            this.currentSource.volume = 1f;
        }

        IEnumerator FadeInto(AudioClip clipToFadeInto)
        {
            // Resets the current source's volume to 1 before the swap, so a duck does not carry
            // into the fade.
            this.CancelDuck();

            // Swap sources:
            bool crossfade = (this.currentSource.clip != null);
            // On the first track the current source has no clip, so it is used directly without a
            // swap.
            if( crossfade )
            {
                AudioSource temp = this.fadingFromSource;
                this.fadingFromSource = this.currentSource;
                this.currentSource = temp;
            }

            // Start the new source:
            this.currentSource.clip = clipToFadeInto;
            this.currentSource.volume = 0f;
            this.currentSource.Play();

            // Fade:
            float startTime = Time.time;
            float fadeLevel = 0f;
            // Captured once so the outgoing track fades from wherever it was, for example 0.6 if
            // interrupted mid-fade, instead of from 1.
            float previousStartVolume = this.fadingFromSource.volume;
            
            while( (Time.time - startTime) < this.fadeDuration )
            {
                // Linear ramp. With a fadeDuration of 2, after 0.5 seconds the new source is at
                // 0.25 and the old one at 0.75 times its starting volume.
                fadeLevel = (Time.time - startTime) / this.fadeDuration;
                this.currentSource.volume = fadeLevel;
                
                if( this.fadingFromSource.isPlaying )
                {
                    this.fadingFromSource.volume = (1f - fadeLevel) * previousStartVolume;
                }
                
                yield return null;
            }
            
            if( this.fadingFromSource.isPlaying )
            {
                this.fadingFromSource.Stop();
            }

            this.currentSource.volume = 1f;

            yield break;
        }
    }
}
