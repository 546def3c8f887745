// Stands in for UnityEngine.AudioSource, AudioListener and ParticleSystem: plain holders of play state and settings.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume = 1f, pitch = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop; Unity's source stops by itself when a non-looping clip
        /// ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f, startSpeed = 5f, startSize = 1f, startDelay;
        public bool enableEmission = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }
}
