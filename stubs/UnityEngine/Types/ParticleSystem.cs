// Stand-in for UnityEngine.ParticleSystem (own code, written from the game's callers): a timed state, no particles drawn.
namespace UnityEngine
{
    // As in Unity, a particle system always comes with its renderer (the engine stand-in adds required components).
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        // Placeholder effects have a nominal length of one second; a non-looping system ends after it.
        public const float NominalDuration = 1f;

        private bool m_playing;
        private bool m_paused;
        private float m_startTime;
        private float m_pausedAt;

        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool enableEmission { get; set; } = true;
        public float duration { get { return NominalDuration; } }
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 1f;
        public float startSpeed { get; set; } = 1f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public float gravityModifier { get; set; }
        public int maxParticles { get; set; } = 1000;
        /// <summary>
        /// Only 0 or 1 here (playing with emission on), where Unity counts the particles that are
        /// alive.
        /// </summary>
        public int particleCount { get { return isPlaying && enableEmission ? 1 : 0; } }

        private float Elapsed()
        {
            float now = m_paused ? m_pausedAt : Time.time;
            float speed = playbackSpeed > 0f ? playbackSpeed : 0f;
            return (now - m_startTime) * speed;
        }

        public float time
        {
            get { return m_playing ? (loop ? Elapsed() % NominalDuration : Mathf.Min(Elapsed(), NominalDuration)) : 0f; }
            set { m_startTime = Time.time - value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (loop) return true;
                if (Elapsed() >= NominalDuration) { m_playing = false; return false; }
                return true;
            }
        }

        public bool isPaused { get { return m_playing && m_paused; } }
        public bool isStopped { get { return !isPlaying && !m_paused; } }

        private ParticleSystem[] Family(bool withChildren)
        {
            if (withChildren && gameObject != null) return gameObject.GetComponentsInChildren<ParticleSystem>(true);
            return new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                if (p.m_paused) { p.m_startTime += Time.time - p.m_pausedAt; p.m_paused = false; }
                else if (!p.isPlaying) p.m_startTime = Time.time;
                p.m_playing = true;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren)) { p.m_playing = false; p.m_paused = false; }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                if (p.m_playing && !p.m_paused) { p.m_paused = true; p.m_pausedAt = Time.time; }
            }
        }

        public void Clear() { Clear(true); }
        /// <summary>
        /// Does nothing in this stub, where Unity removes all particles already emitted.
        /// </summary>
        public void Clear(bool withChildren) { }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                if (p.isPlaying || p.isPaused) return true;
            }
            return false;
        }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        /// <summary>
        /// The restart argument is ignored: each call puts the system t seconds in and leaves it
        /// paused, whereas Unity with restart false advances from its current time.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.m_playing = true;
                p.m_paused = true;
                p.m_pausedAt = Time.time;
                p.m_startTime = Time.time - t;
            }
        }

        /// <summary>
        /// Emits nothing here, where Unity emits count particles at once.
        /// </summary>
        public void Emit(int count) { }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
