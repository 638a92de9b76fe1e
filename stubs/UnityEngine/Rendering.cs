// Stand-in for the Unity engine: rendering data, audio, animation, web requests (skeleton).
namespace UnityEngine
{
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class Material : Object { }
    public class Shader : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public enum TextureFormat { RGB24, ARGB32, RGBA32 }
    public class TextMesh : Component { }
    public class ParticleEmitter : Component { }
    public class ParticleAnimator : Component { }
    public class Mesh : Object { }
    public class MeshFilter : Component { }
    public struct CombineInstance { }
    public class GUI { }
    public class GUILayout { }
    public class Gizmos { }
    public enum EventType { Repaint }
    public class AudioSource : Behaviour { }
    public class AudioClip : Object { }
    public class Animation : Behaviour { }
    public class AnimationState { }
    public class WWW { }
    public class WWWForm { }
}
