// Stand-in for Unity's 2D physics (UnityEngine): bodies move under gravity and drag, with no solver;
// contacts are reported by the host program, which calls the game's OnTriggerEnter2D / OnCollisionEnter2D.
using System.Linq;

namespace UnityEngine {
    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float gravityScale = 1f, drag;
        public bool freezeRotation;
        bool _sleeping;

        public void Sleep() { _sleeping = true; velocity = Vector2.zero; }
        public void WakeUp() { _sleeping = false; }
        public void AddForce(Vector2 force, ForceMode2D mode) {
            _sleeping = false;
            // Mass is ignored here, whereas Unity's impulse changes velocity by force divided by
            // the body's mass.
            velocity += force;
        }

        internal void Simulate(float dt) {
            if (_sleeping) return;
            velocity.y -= 9.81f * gravityScale * dt;
            velocity *= 1f / (1f + drag * dt);
            transform.position = transform.position + (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger;
        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
        internal override bool OverlapPoint(Vector2 point) => (point - (Vector2)transform.position).magnitude <= radius * transform.localScale.x;
    }

    public class Collision2D {
        public GameObject gameObject { get; }
        public Collision2D(GameObject other) { gameObject = other; }
    }

    public struct RaycastHit2D {
        public Collider2D collider;
    }

    public static class Physics2D {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = (Object.FindObjectsOfType(typeof(Collider2D)) as Collider2D[]).FirstOrDefault(c => c.OverlapPoint(origin)) };
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
    }
}
