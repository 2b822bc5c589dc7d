// Stand-in for the Unity engine: plain navigation (an agent walks straight to its destination; obstacles are flags).
using System;

namespace UnityEngine
{
    /// <summary>Off-mesh links do not exist here; the struct only answers what the scripts read.</summary>
    public struct OffMeshLinkData
    {
        public Vector3 endPos { get { return Vector3.zero; } }
    }

    /// <summary>
    /// Walks in a straight line toward its destination at speed until within stoppingDistance,
    /// turning to face the way it walks at angularSpeed degrees a second. Disabling the agent
    /// drops its path and its stop, as the engine takes it off the navmesh.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;

        [NonSerialized] Vector3 target;
        [NonSerialized] bool hasTarget, stopped;
        [NonSerialized] Vector3 currentVelocity;

        public Vector3 destination
        {
            get { return hasTarget ? target : transform.position; }
            set { target = value; hasTarget = true; }
        }

        public Vector3 velocity { get { return currentVelocity; } }

        public void Stop() { stopped = true; currentVelocity = Vector3.zero; }
        public void Resume() { stopped = false; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            currentVelocity = Vector3.zero;
            return true;
        }

        public bool isOnOffMeshLink { get { return false; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }
        public void CompleteOffMeshLink() { }

        // Called by the engine loop when the agent is switched off or its object deactivated.
        void OnDisable() { hasTarget = false; stopped = false; currentVelocity = Vector3.zero; }

        internal override void EngineFrame(float dt)
        {
            currentVelocity = Vector3.zero;
            if (!enabled || !hasTarget || stopped || !updatePosition) return;
            Vector3 pos = transform.position, toTarget = target - pos;
            float step = MathF.Min(speed * dt, toTarget.magnitude - stoppingDistance);
            if (step <= 0f) return;
            Vector3 dir = toTarget.normalized;
            transform.position = pos + dir * step;
            currentVelocity = dir * (step / dt);
            TurnToward(dir, angularSpeed * dt);
        }

        void TurnToward(Vector3 dir, float maxDegrees)
        {
            if (dir.x * dir.x + dir.z * dir.z < 1e-8f) return;
            Vector3 fwd = transform.forward;
            float have = MathF.Atan2(fwd.x, fwd.z) * Mathf.Rad2Deg, want = MathF.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            float delta = ((want - have) % 360f + 540f) % 360f - 180f;
            float turn = Mathf.Clamp(delta, -maxDegrees, maxDegrees);
            if (turn != 0f) transform.rotation = Quaternion.AngleAxis(turn, Vector3.up) * transform.rotation;
        }
    }

    /// <summary>Only a flag here: agents walk straight and do not steer around obstacles.</summary>
    public class NavMeshObstacle : Behaviour { }
}
