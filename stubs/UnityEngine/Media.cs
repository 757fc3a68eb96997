// A stand-in for the Unity engine: art and sound as blank placeholders, the Animator's last state
// and trigger, and the UI Image.
namespace UnityEngine {
    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class AudioClip : Object {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float) lengthSamples / frequency };
    }

    public class AudioSource : Component {
        double startTime;
        bool playing;

        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public void Play() {
            playing = true;
            startTime = Engine.time;
        }

        public void Stop() => playing = false;

        /// <summary>A clip that doesn't loop stops once its length has passed.</summary>
        public bool isPlaying => playing && clip != null && (loop || Engine.time - startTime < clip.length);
    }

    public class Animator : Component {
        public string state { get; private set; }
        public string trigger { get; private set; }

        public void Play(string stateName) => state = stateName;
        public void SetTrigger(string name) => trigger = name;
    }
}

namespace UnityEngine.UI {
    public class Image : Component {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
    }
}
