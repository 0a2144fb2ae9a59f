// Stand-in for Unity's UnityEngine.ParticleSystem (plain: nothing is emitted; modules keep their values).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        Color mainStartColor = Color.white;
        float emissionRateOverTimeMultiplier = 1f;
        bool externalForcesEnabled;
        bool trailsEnabled;
        Color trailsColorOverTrail = Color.white;

        public void Play() { }
        public void Stop() { }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ExternalForcesModule externalForces => new ExternalForcesModule(this);
        public TrailModule trails => new TrailModule(this);

        /// <summary>
        /// Holds only a constant colour, unlike Unity's, which can also hold gradients and
        /// random-between modes.
        /// </summary>
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.mainStartColor; set => system.mainStartColor = value.color; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public float rateOverTimeMultiplier { get => system.emissionRateOverTimeMultiplier; set => system.emissionRateOverTimeMultiplier = value; }
        }

        public struct ExternalForcesModule
        {
            readonly ParticleSystem system;
            internal ExternalForcesModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.externalForcesEnabled; set => system.externalForcesEnabled = value; }
        }

        public struct TrailModule
        {
            readonly ParticleSystem system;
            internal TrailModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.trailsEnabled; set => system.trailsEnabled = value; }
            public MinMaxGradient colorOverTrail { get => system.trailsColorOverTrail; set => system.trailsColorOverTrail = value.color; }
        }
    }
}
