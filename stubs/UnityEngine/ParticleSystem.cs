// Stand-in of the Unity engine, not the engine: a particle system that emits one particle a frame
// while playing and emitting, each living startLifetime seconds. Collide is the stand-in's way for
// the host to make its particles hit an object.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
    }

    public sealed class ParticleSystem : Component
    {
        bool looping = true, emissionEnabled = true, emitting;
        float duration = 5f, playTime;
        MinMaxCurve startDelay, startLifetime = 5f;
        readonly List<float> deathTimes = new List<float>();
        readonly List<GameObject> collisions = new List<GameObject>();

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // Modules write through to their system.
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public bool loop { get => system.looping; set => system.looping = value; }
            public float duration { get => system.duration; set => system.duration = value; }
            public MinMaxCurve startDelay { get => system.startDelay; set => system.startDelay = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public float time => playTime;
        public int particleCount => deathTimes.Count;
        public bool isEmitting => emitting;

        // A stopped system starts over; a playing one goes on.
        public void Play()
        {
            if (!emitting) playTime = 0f;
            emitting = true;
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        /// <summary>
        /// withChildren is ignored, so child systems keep emitting; Unity stops them as well when
        /// it is true.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            emitting = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) deathTimes.Clear();
        }

        public bool IsAlive() => emitting || deathTimes.Count > 0;

        internal void Simulate()
        {
            deathTimes.RemoveAll(t => t <= Time.time);
            if (!emitting) return;
            playTime += Time.deltaTime;
            // Only the constant of each MinMaxCurve is read, whatever its mode; Unity samples
            // curves and random ranges for the other modes.
            float end = startDelay.constant + duration;
            if (!looping && playTime >= end)
            {
                playTime = end;
                emitting = false;
            }
            else if (emissionEnabled && playTime >= startDelay.constant) deathTimes.Add(Time.time + startLifetime.constant);
        }

        /// <summary>Stand-in only: count particles of this system hit other this frame.</summary>
        public void Collide(GameObject other, int count = 1)
        {
            collisions.RemoveAll(o => o == other);
            for (int i = 0; i < count; i++) collisions.Add(other);
            Engine.SendToObject(gameObject, "OnParticleCollision", other);
            Engine.SendToObject(other, "OnParticleCollision", gameObject);
        }

        /// <summary>
        /// Every event's intersection is the hit object's position, one per counted hit; Unity
        /// reports where each particle actually struck.
        /// </summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            foreach (var hit in collisions)
                if (hit == go) collisionEvents.Add(new ParticleCollisionEvent { intersection = go.transform.position });
            return collisionEvents.Count;
        }
    }
}
