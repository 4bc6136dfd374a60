// Stand-in for Unity's UnityEngine.ParticleSystem and its modules, EmitParams and Burst (engine not
// available here): keeps its emission rate and play state, emits and draws nothing. As in Unity, a
// module is a struct that reads and writes its system's settings; settings that nothing reads back
// (rate over distance, collision) are not kept, and no bursts are set here.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;
        private MinMaxCurve rateOverTime = 10f;

        public bool isStopped { get { return !playing; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(); } }

        public void Play()
        {
            playing = true;
        }

        public void Emit(int count)
        {
        }

        public void Emit(EmitParams emitParams, int count)
        {
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct Burst
        {
            public short minCount { get; }
        }

        public struct EmitParams
        {
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
            public MinMaxCurve rateOverDistance { set { } }
            public int burstCount { get { return 0; } }

            public int GetBursts(Burst[] bursts)
            {
                return 0;
            }
        }

        public struct CollisionModule
        {
            public bool enabled { set { } }
        }
    }
}
