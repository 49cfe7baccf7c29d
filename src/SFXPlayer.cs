/*
 * Plays one-shot sound effects from a fixed pool of AudioSources on this object, picked in turn.
 * SFXClip holds a clip with its volume and pitch settings. Play assigns these to the next pooled
 * source, randomising pitch unless an override is given, and returns that source so callers can
 * later fade it with FadeOut. Init must run before any Play, since it creates the pool.
 */
using UnityEngine;
using System.Collections;
using ZalbeTix.Character;

namespace ZalbeTix
{
    [System.Serializable]
    public class SFXClip
    {
        public AudioClip clip;
        /// <summary>
        /// Pitch is basePitch plus a random offset within plus or minus pitchVariance, unless Play
        /// is given an override.
        /// </summary>
        public float basePitch;
        public float pitchVariance;
        public float volume = 1.0f;

        public SFXClip(AudioClip clip, float basePitch, float pitchVariance, float volume)
        {
            this.clip = clip;
            this.basePitch = basePitch;
            this.pitchVariance = pitchVariance;
            this.volume = volume;
        }
    }

    public class SFXPlayer : MonoBehaviour
    {
        private AudioSource[] sourcePool;
        private int nextSourceIndex = 0;
        /// <summary>
        /// Pool size, and the point where nextSourceIndex wraps back to 0.
        /// </summary>
        private int MAX_SOURCE_COUNT = 10;
        
        public void Init()
        {
            this.sourcePool = new AudioSource[ this.MAX_SOURCE_COUNT ];

            for( int i = 0; i < this.MAX_SOURCE_COUNT; i++ )
            {
                AudioSource source = this.gameObject.AddComponent<AudioSource>();
                source.loop = false;
                source.playOnAwake = false;
                // In Unity's 0 to 256 priority range lower numbers matter more, so 1 makes these
                // sources among the last to be culled.
                source.priority = 1;
                this.sourcePool[i] = source;
            }
        }
        
        public AudioSource Play(SFXClip sfx)
        {
            AudioSource source = this.GetNextSource();
            
            // If the next source in the rotation is still playing, the new sound is dropped. That
            // busy source is still returned, and the index still advances.
            if( !source.isPlaying )
            {
                source.volume = sfx.volume;
                source.clip = sfx.clip;
                // For example, a basePitch of 1 and a pitchVariance of 0.1 give a pitch between
                // 0.9 and 1.1.
                source.pitch = sfx.basePitch + Random.Range( sfx.pitchVariance * -1f, sfx.pitchVariance );
                source.Play();
            }
            
            return source;
        }

        public AudioSource Play(SFXClip sfx, float pitchOverride)
        {
            AudioSource source = this.GetNextSource( );
            
            if( !source.isPlaying )
            {
                source.volume = sfx.volume;
                source.clip = sfx.clip;
                source.pitch = pitchOverride;
                source.Play();
            }
            
            return source;
        }
        
        private AudioSource GetNextSource()
        {
            AudioSource source = this.sourcePool[ this.nextSourceIndex ];
            
            this.nextSourceIndex++;

            // Wraps after the last source, so with 10 sources the eleventh call returns source 0
            // again.
            if( this.nextSourceIndex == this.MAX_SOURCE_COUNT )
            {
                this.nextSourceIndex = 0;
            }

            return source;
        }

        public void CancelFadeOut()
        {
            // Stopping by name stops every FadeOutSource running on this behaviour and leaves
            // those sources at whatever volume they had reached.
            this.StopCoroutine( "FadeOutSource" );
        }

        internal class FadeOutData
        {
            public AudioSource source;
            public float duration;
            public FadeOutData(AudioSource source, float duration)
            {
                this.source = source;
                this.duration = duration;
            }
        }

        public void FadeOut(AudioSource sourceToFadeOut, float duration)
        {
            this.StartCoroutine("FadeOutSource", new FadeOutData( sourceToFadeOut, duration ));
        }

        private IEnumerator FadeOutSource(FadeOutData data)
        {
            float timeStarted = Time.time;
            // Lerps down from the volume at the start, and the source is stopped at the end. Its
            // volume stays low until a later Play sets it again.
            float baseVolume = data.source.volume;

            while( (Time.time - timeStarted) < data.duration )
            {
                data.source.volume = Mathf.Lerp( baseVolume, 0f, (Time.time - timeStarted) / data.duration);
                yield return null;
            }
            
            data.source.Stop();
            
            yield break;
        }
    }
}
