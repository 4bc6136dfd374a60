// Stand-in for Unity's UnityEngine.AudioSource and AudioClip (engine not available here): playing a
// clip prints "sound: <clip name>" through Debug.Log; a clip counts as playing for its length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A blank clip of the given name and length in seconds, for the host's scenes.
        public static AudioClip Create(string name, float length = 1f)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        // Until Stop, or until the clip has run its length at this pitch (unless looping).
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length / Mathf.Abs(pitch)); }
        }

        // A disabled source plays nothing, as in Unity.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
                return;
            playing = true;
            startTime = Time.unscaledTime;
            Debug.Log("sound: " + clip.name);
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && isActiveAndEnabled)
                Debug.Log("sound: " + clip.name);
        }
    }
}
