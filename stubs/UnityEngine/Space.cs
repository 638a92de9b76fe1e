// Stand-in for the Unity engine: vectors, rotations, colours and the other math types (skeleton).
namespace UnityEngine
{
    public struct Vector2 { }
    public struct Vector3 { }
    public struct Quaternion { }
    public struct Matrix4x4 { }
    public static class Mathf { }
    public struct Color { }
    public struct Color32 { }
    public struct Rect { }
    public struct Ray { }
    public struct Bounds { }
    public partial class Transform { }
}
