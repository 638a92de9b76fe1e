// Stand-in for the Unity engine: colliders, rigidbodies, raycasts, camera and screen (skeleton).
namespace UnityEngine
{
    public static class Physics { }
    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class Rigidbody : Component { }
    public class Collision { }
    public struct ContactPoint { }
    public struct RaycastHit { }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None }
    public class Camera : Behaviour { }
    public static class Screen { }
}
