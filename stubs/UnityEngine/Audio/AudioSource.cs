// Stand-in for Unity's UnityEngine.AudioSource and AudioClip (engine not available here): playing a
// clip prints "sound: <clip name>" through Debug.Log; a clip counts as playing for a second (the
// host's clips are blank ones of that length).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A blank clip of the given name, for the host's scenes.
        public static AudioClip Create(string name)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }

        // Until Stop, or until the clip has run its second.
        public bool isPlaying
        {
            get { return playing && clip != null && Time.unscaledTime - startTime < 1f; }
        }

        public void Play()
        {
            if (!Sound(clip))
                return;
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Sound(clip);
        }

        // A disabled source plays nothing, as in Unity.
        private bool Sound(AudioClip c)
        {
            if (c == null || !isActiveAndEnabled)
                return false;
            Debug.Log("sound: " + c.name);
            return true;
        }
    }
}
