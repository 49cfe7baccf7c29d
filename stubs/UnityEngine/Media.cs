// Stand-in for Unity's audio, particle and sprite classes: silent clips and sources, particle systems that only
// keep time, and sprite renderers over blank textures.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public int priority = 128;
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float startTime;

        public void Play()
        {
            playing = clip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }

        public bool isPlaying
        {
            get { return playing && clip && (loop || pitch == 0f || Time.unscaledTime - startTime < clip.length / Mathf.Abs(pitch)); }
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public bool enableEmission = true;
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float startTime;

        public void Play()
        {
            // Starts only this system, whereas Unity's Play also starts particle systems on child
            // objects by default.
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
            // No particles are simulated here, so there are none to remove.
        }

        public bool isPlaying
        {
            get { return playing && (loop || Time.time - startTime < duration); }
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Texture, rect and pivot are dropped here, whereas Unity's sprite keeps them and
            // reports them through its properties.
            return new Sprite();
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
