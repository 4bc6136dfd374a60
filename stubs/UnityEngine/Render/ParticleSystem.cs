// Stand-in for Unity's UnityEngine.ParticleSystem and its modules, EmitParams and Burst (engine not
// available here): keeps its settings and play state, emits and draws nothing. As in Unity, a module
// is a struct that reads and writes its system's settings.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool playing;
        private MinMaxCurve rateOverTime = 10f;
        private MinMaxCurve rateOverDistance = 0f;
        private Burst[] bursts = new Burst[0];
        private bool collisionEnabled;

        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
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

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct Burst
        {
            public Burst(float time, short count)
            {
                this.time = time;
                minCount = count;
                maxCount = count;
            }

            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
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
            public MinMaxCurve rateOverDistance { get { return system.rateOverDistance; } set { system.rateOverDistance = value; } }
            public int burstCount { get { return system.bursts.Length; } }

            public int GetBursts(Burst[] bursts)
            {
                int count = System.Math.Min(bursts.Length, system.bursts.Length);
                System.Array.Copy(system.bursts, bursts, count);
                return count;
            }

            public void SetBursts(Burst[] bursts)
            {
                system.bursts = (Burst[])bursts.Clone();
            }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem system;

            internal CollisionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get { return system.collisionEnabled; } set { system.collisionEnabled = value; } }
        }
    }
}
