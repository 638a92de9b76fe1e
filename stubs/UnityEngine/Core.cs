// Stand-in for the Unity engine: objects, components, lifecycle (skeleton, filled by the core work).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object { }
    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public sealed class GameObject : Object { }
    public partial class Transform : Component, IEnumerable { public IEnumerator GetEnumerator() { yield break; } }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public class AsyncOperation : YieldInstruction { }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }
    public static class Time { }
    public static class Application { }
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
    public static class PlayerPrefs { }
    public static class Input { }
    public struct Touch { }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None }
    public static class Resources { }
    public static class SystemInfo { }
    public class TextAsset : Object { }
    public static class Debug { }
    public static class Random { }
    public struct LayerMask { }
    public static class iPhone { }
    public static class SleepTimeout { }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
