// Stand-in for Unity audio: clips have a length, sources keep play state over simulated time; no sound.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] internal float m_Length;

        AudioClip()
        {
        }

        public float length { get { return m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] float position;
        [NonSerialized] float oneShotLeft;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return (playing && !paused) || oneShotLeft > 0f; } }

        public float time
        {
            get { return position; }
            set { position = Mathf.Max(0f, value); }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake && !(m_Clip is null))
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            if (!paused)
            {
                position = 0f;
            }
            playing = !(m_Clip is null);
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
            oneShotLeft = 0f;
        }

        public void Pause()
        {
            paused = playing;
        }

        /// <summary>
        /// Unity mixes each one-shot over the playing clip. Here only the longest remaining
        /// one-shot length is kept, which holds isPlaying true until it runs out.
        /// </summary>
        public void PlayOneShot(AudioClip c)
        {
            if (!(c is null))
            {
                oneShotLeft = Mathf.Max(oneShotLeft, c.length);
            }
        }

        internal override void Tick(float dt)
        {
            oneShotLeft = Mathf.Max(0f, oneShotLeft - dt);
            if (!playing || paused)
            {
                return;
            }
            float length = m_Clip is null ? 0f : m_Clip.length;
            position += dt;
            if (position >= length)
            {
                if (m_Loop && length > 0f)
                {
                    position %= length;
                }
                else if (!m_Loop)
                {
                    playing = false;
                    position = 0f;
                }
            }
        }
    }
}
