// Stand-in for the Unity engine's physics, plainly: rigidbodies under gravity on a ground plane at y 0 with friction, and sphere contacts and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
        public PhysicMaterialCombine frictionCombine, bounceCombine;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        internal Vector3 force;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            // Acceleration and VelocityChange are treated as Force here, divided by mass and
            // applied over dt. In Unity, Acceleration ignores mass and VelocityChange changes
            // velocity at once without mass.
            if (mode == ForceMode.Impulse)
            {
                velocity += f / mass;
            }
            else
            {
                force += f;
            }
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material;
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        /// <summary>
        /// A float magnitude here, while Unity's Physics.gravity is a settable Vector3, by default
        /// (0, -9.81, 0).
        /// </summary>
        public const float gravity = 9.81f;
        static readonly HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

        /// <summary>Moves the bodies, then sends the contact and trigger messages of this frame.</summary>
        internal static void Step(float dt)
        {
            List<GameObject> live = Engine.objects.Where(o => o.activeInHierarchy).ToList();
            foreach (Rigidbody rb in live.Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null))
            {
                Move(rb, dt);
            }
            var spheres = live.SelectMany(o => o.components.OfType<SphereCollider>()).Where(c => c.enabled)
                .Select(c => (c, body: Body(c), at: c.transform.TransformPoint(c.center), r: c.radius * c.transform.worldScale)).ToList();
            var now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < spheres.Count; i++)
            {
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    var (a, b) = (spheres[i], spheres[j]);
                    if ((a.body != null || b.body != null) && (a.body != b.body || a.body == null) && Vector3.Distance(a.at, b.at) < a.r + b.r)
                    {
                        now.Add((a.c, b.c));
                    }
                }
            }
            // Only trigger enter and stay and collision enter are sent here, while Unity also
            // sends OnCollisionStay, OnCollisionExit and OnTriggerExit.
            foreach (var (a, b) in now)
            {
                bool enter = !touching.Contains((a, b));
                if (a.isTrigger || b.isTrigger)
                {
                    Message(a.gameObject, enter ? "OnTriggerEnter" : "OnTriggerStay", b);
                    Message(b.gameObject, enter ? "OnTriggerEnter" : "OnTriggerStay", a);
                }
                else if (enter)
                {
                    Message(a.gameObject, "OnCollisionEnter", Contact(a, b));
                    Message(b.gameObject, "OnCollisionEnter", Contact(b, a));
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static Rigidbody Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    return rb;
                }
            }
            return null;
        }

        /// <summary>Gravity, forces, the ground plane at y 0 caught from above, and sliding friction on it.</summary>
        static void Move(Rigidbody rb, float dt)
        {
            Vector3 v = rb.velocity + rb.force / rb.mass * dt;
            rb.force = Vector3.zero;
            bool freezeY = (rb.constraints & RigidbodyConstraints.FreezePositionY) != 0;
            if (rb.useGravity && !freezeY)
            {
                v.y -= gravity * dt;
            }
            if (freezeY)
            {
                v.y = 0;
            }
            Vector3 pos = rb.transform.position;
            Vector3 next = pos + v * dt;
            if (pos.y >= 0 && next.y <= 0)
            {
                next.y = 0;
                v.y = 0;
                Collider c = rb.GetComponent<Collider>();
                float slow = (c != null && c.material != null ? c.material.dynamicFriction : 0.6f) * gravity * dt;
                Vector3 flat = new Vector3(v.x, 0, v.z);
                v = flat.magnitude > slow ? flat - flat.normalized * slow : Vector3.zero;
            }
            rb.velocity = v;
            rb.transform.position = next;
        }

        static Collision Contact(SphereCollider self, SphereCollider other)
        {
            Vector3 cs = self.transform.TransformPoint(self.center), co = other.transform.TransformPoint(other.center);
            Vector3 normal = (cs - co).normalized;
            return new Collision
            {
                gameObject = other.gameObject,
                contacts = new[] { new ContactPoint { point = cs - normal * self.radius * self.transform.worldScale, normal = normal } }
            };
        }

        static void Message(GameObject go, string name, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(m => m.enabled && go.activeInHierarchy))
            {
                Engine.Send(mb, name, arg);
            }
        }
    }
}
