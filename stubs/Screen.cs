// Stand-in for what Unity draws: log lines, GUI labels and gizmo lines are printed; renderers,
// sprites, meshes, the camera and the UI hold their state for the host to print.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message, Object context = null) => Console.WriteLine("warning: " + message);
    }

    public static class GUILayout
    {
        static readonly List<string> labels = new List<string>();
        static string printed;

        public static void Label(string text) => labels.Add(text);

        /// <summary>Prints the frame's labels when they differ from the last printed set.</summary>
        internal static void EndFrame()
        {
            if (labels.Count == 0) return;
            var line = "gui: " + string.Join(" | ", labels);
            labels.Clear();
            if (line != printed) Console.WriteLine(printed = line);
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"gizmo line {from} -> {to} {color}");
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"));
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Color color = Color.white;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    /// <summary>A blank placeholder with a name.</summary>
    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public enum PrimitiveType
    {
        Sphere,
        Cylinder,
        Cube
    }

    public class PropertyAttribute : Attribute
    {
    }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
