// Stand-in for Unity's physics: bodies move by their velocity each fixed step (no gravity), and
// sphere colliders report when they start to touch.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;

        internal static readonly HashSet<(SphereCollider, SphereCollider)> contacts = new HashSet<(SphereCollider, SphereCollider)>();

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>An impulse changes the angular velocity at once (unit inertia).</summary>
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque;

        internal static void Simulate(float deltaTime)
        {
            // Only positions move: angularVelocity is stored but never turns the body, unlike
            // Unity, which rotates the body by it each step.
            foreach (var body in Engine.components.OfType<Rigidbody>().Where(b => b.gameObject.activeInHierarchy).ToList())
                body.position += body.velocity * deltaTime;

            var colliders = Engine.components.OfType<SphereCollider>().Where(c => c.gameObject.activeInHierarchy).ToList();
            contacts.RemoveWhere(pair => !colliders.Contains(pair.Item1) || !colliders.Contains(pair.Item2));
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    // A message may have switched one of them off already.
                    if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    bool touching = Vector3.Distance(a.transform.position, b.transform.position) < a.WorldRadius + b.WorldRadius;
                    if (!touching)
                        contacts.Remove((a, b));
                    else if (contacts.Add((a, b)))
                        Touch(a, b);
                }
            }
        }

        static void Touch(SphereCollider a, SphereCollider b)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                // Disabled behaviours get no message here, unlike Unity, which also sends
                // collision and trigger messages to disabled behaviours.
                foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToList())
                {
                    if (trigger) Engine.Send(behaviour, "OnTriggerEnter", other);
                    else Engine.Send(behaviour, "OnCollisionEnter", new Collision(other.gameObject));
                }
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }

        internal Collision(GameObject gameObject) => this.gameObject = gameObject;
    }
}
