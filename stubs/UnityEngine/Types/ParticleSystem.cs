// Stand-in for Unity's ParticleSystem (UnityEngine): holds its playing flag and main-module settings, emits nothing.
namespace UnityEngine
{
    /// <summary>Particle emitter; only its settings and playing flag are held.</summary>
    public class ParticleSystem : Component
    {
        private float startSpeed = 5f;
        private Color startColor = Color.white;

        public bool isPlaying { get; private set; }

        /// <summary>The main settings; a copy still writes through to this system, as in Unity.</summary>
        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>View on a particle system's main settings.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float startSpeed
            {
                get => system.startSpeed;
                set => system.startSpeed = value;
            }

            public Color startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }
    }
}
