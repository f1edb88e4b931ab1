// Stand-in for Unity's UnityEngine.ParticleSystem: it stores its settings and module values; no particles
// are made. Modules are views onto their system, as in Unity, so a module copy writes through to the system.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCollisionType
    {
        Planes
    }

    public sealed class ParticleSystem : Component
    {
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

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System.m_RateOverTime; }
                set { m_System.m_RateOverTime = value; }
            }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem m_System;

            internal CollisionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_CollisionEnabled; }
                set { m_System.m_CollisionEnabled = value; }
            }

            public ParticleSystemCollisionType type
            {
                get { return m_System.m_CollisionType; }
                set { m_System.m_CollisionType = value; }
            }

            public MinMaxCurve bounce
            {
                get { return m_System.m_Bounce; }
                set { m_System.m_Bounce = value; }
            }

            public void SetPlane(int index, Transform transform)
            {
                List<Transform> planes = m_System.m_Planes;
                while (planes.Count <= index)
                {
                    planes.Add(null);
                }
                planes[index] = transform;
            }
        }

        public struct InheritVelocityModule
        {
            private readonly ParticleSystem m_System;

            internal InheritVelocityModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_InheritVelocityEnabled; }
                set { m_System.m_InheritVelocityEnabled = value; }
            }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            private readonly ParticleSystem m_System;

            internal LimitVelocityOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_LimitVelocityEnabled; }
                set { m_System.m_LimitVelocityEnabled = value; }
            }

            public MinMaxCurve limit
            {
                get { return m_System.m_Limit; }
                set { m_System.m_Limit = value; }
            }
        }

        public struct NoiseModule
        {
            private readonly ParticleSystem m_System;

            internal NoiseModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_NoiseEnabled; }
                set { m_System.m_NoiseEnabled = value; }
            }

            public bool separateAxes
            {
                get { return m_System.m_SeparateAxes; }
                set { m_System.m_SeparateAxes = value; }
            }

            public MinMaxCurve strengthX
            {
                get { return m_System.m_StrengthX; }
                set { m_System.m_StrengthX = value; }
            }

            public MinMaxCurve strengthY
            {
                get { return m_System.m_StrengthY; }
                set { m_System.m_StrengthY = value; }
            }

            public MinMaxCurve strengthZ
            {
                get { return m_System.m_StrengthZ; }
                set { m_System.m_StrengthZ = value; }
            }
        }

        private MinMaxCurve m_RateOverTime = 10f;
        private bool m_CollisionEnabled;
        private ParticleSystemCollisionType m_CollisionType;
        private MinMaxCurve m_Bounce = 1f;
        private List<Transform> m_Planes = new List<Transform>();
        private bool m_InheritVelocityEnabled;
        private bool m_LimitVelocityEnabled;
        private MinMaxCurve m_Limit = 1f;
        private bool m_NoiseEnabled;
        private bool m_SeparateAxes;
        private MinMaxCurve m_StrengthX = 1f;
        private MinMaxCurve m_StrengthY = 1f;
        private MinMaxCurve m_StrengthZ = 1f;

        public float gravityModifier { get; set; }

        public float startLifetime { get; set; } = 5f;

        public int maxParticles { get; set; } = 1000;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public CollisionModule collision
        {
            get { return new CollisionModule(this); }
        }

        public InheritVelocityModule inheritVelocity
        {
            get { return new InheritVelocityModule(this); }
        }

        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime
        {
            get { return new LimitVelocityOverLifetimeModule(this); }
        }

        public NoiseModule noise
        {
            get { return new NoiseModule(this); }
        }

        /// <summary>
        /// Play has an empty body, so no particles are ever emitted, whereas Unity's Play starts
        /// the system emitting.
        /// </summary>
        public void Play()
        {
        }

        /// <summary>
        /// Simulate has an empty body and ignores t, withChildren and restart, whereas Unity's
        /// Simulate advances the system by t seconds.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
        }
    }
}
