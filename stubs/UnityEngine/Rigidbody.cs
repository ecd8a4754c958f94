// Stand-in for Unity's Rigidbody: marks a body that takes part in trigger events; no dynamics are simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic = true;
        public bool useGravity;
        public bool detectCollisions = true;
        public Vector3 velocity;
    }
}
