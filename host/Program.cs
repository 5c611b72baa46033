// The host: does the engine's part for the scripts. It builds in code the objects a Unity scene
// would hold, sets their fields as the inspector would, feeds the gamepad and keyboard from
// commands on standard input, runs frames and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Arugula;
using Arugula.Audio;
using Arugula.Peripherals;
using Arugula.Prototypical;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Returns 0 when a run ends normally and 1 for a bad mode or argument, missing joystick axes
    /// or an unknown command.
    /// </summary>
    public static int Main(string[] args)
    {
        Engine.Reset();
        switch (args.FirstOrDefault())
        {
            case "game":
                var game = GameScene.Build();
                // PadReady is checked after Build because Build's call to Pad registers the axes
                // it looks for; if that check fails, no frame runs.
                return PadReady() ? Run(Console.In, () => Console.WriteLine(game.Status())) : 1;
            case "pad":
                var player = PadScene();
                // Device 1's loaded profile is printed as JSON before any frame runs.
                Console.WriteLine(player.pad.GetProfileJson(1));
                return PadReady() ? Run(Console.In, () => Console.WriteLine(
                    $"t {Time.time:0.00} | player {player.transform.position} heading {player.graphics.rotation.eulerAngles.y:0.0}")) : 1;
            case "phonic":
                PhonicScene();
                // No status line; output comes only from what the scripts log, such as an audio
                // source's play line.
                return Run(Console.In, () => { });
            case "sensor":
                return SensorScene(args.Skip(1).ToArray());
            case "bone":
                return BoneScene(args.Skip(1).ToArray());
            default:
                Console.WriteLine("usage: game | pad | phonic | sensor <shape> x,y,z ... | bone <outside|inside> <x|y|z> x,y,z ...");
                return 1;
        }
    }

    /// <summary>Reads "set &lt;input name&gt; &lt;value&gt;" and "wait &lt;seconds&gt;" lines; the status is printed after each wait.</summary>
    public static int Run(TextReader input, Action status)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // The input name is every word between set and the value, so "set joystick 1 analog 0
            // 0.5" sets "joystick 1 analog 0" to 0.5; the invariant culture makes the dot the
            // decimal mark.
            if (words[0] == "set" && words.Length > 2 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                // A value stays until set again; the next Step's Input.NextFrame compares it with
                // the previous frame to find releases.
                Input.Set(string.Join(" ", words[1..^1]), value);
            }
            else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                Wait(seconds);
                // Status prints even when the wait rounds to zero frames.
                status();
            }
            else
            {
                Console.WriteLine("unknown command: " + line);
                return 1;
            }
        }
        return 0;
    }

    public static void Wait(float seconds)
    {
        // The frame count is rounded: 0.5 s gives 30 frames, 0.01 s gives round(0.6) = 1, and
        // 0.005 s or a negative time gives none.
        for (int i = (int)MathF.Round(seconds / Engine.FrameTime); i > 0; i--) Engine.Step();
    }

    static bool PadReady()
    {
        if (PadInput.ValidateInputManager()) return true;
        Console.WriteLine("The Input Manager does not define the joystick axes PadInput reads.");
        return false;
    }

    /// <summary>PadInput with device 1 loaded from pad1.json, and the Input Manager's joystick axes.</summary>
    public static PadInput Pad(SceneBuilder scene)
    {
        // Defines "joystick n analog m" for every device and analog index, since GetAxis throws
        // for an axis the Input Manager lacks.
        for (int n = 1; n <= PadInput.MaxDevices; n++)
            for (int m = 0; m < PadInput.MaxAnalog; m++)
                Input.axes.Add($"joystick {n} analog {m}");
        var pad = scene.Add("Pad Input").AddComponent<PadInput>();
        // Only device 1 is listed and loaded; File.ReadAllText throws if pad1.json is not beside
        // the program.
        pad.devices = new List<PadInput.Device> { new PadInput.Device(1) };
        pad.LoadProfileJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "pad1.json")), 1);
        return pad;
    }

    /// <summary>A PhonicLoader with one group of silent half-second clips.</summary>
    public static PhonicLoader Loader(SceneBuilder scene, string group, params string[] clips)
    {
        var loader = scene.Add("Phonic Loader").AddComponent<PhonicLoader>();
        var phonicGroup = ScriptableObject.CreateInstance<PhonicGroup>();
        phonicGroup.name = group;
        // 22050 samples at 44100 Hz make each silent clip 0.5 s long.
        foreach (var clip in clips) phonicGroup.clips.Add(AudioClip.Create(clip, 22050, 1, 44100, false));
        loader.groups = new[] { phonicGroup };
        return loader;
    }

    public class PadPlayer
    {
        public PadInput pad;
        public Transform transform, graphics;
        public Rigidbody body;
    }

    public static PadPlayer PadScene()
    {
        var scene = new SceneBuilder();
        var player = new PadPlayer { pad = Pad(scene) };
        scene.Add("Pad Input Example").AddComponent<PadInputExample>();
        var go = scene.Add("Phys Player");
        player.transform = go.transform;
        player.body = go.AddComponent<Rigidbody>();
        player.graphics = scene.Add("Graphics", go.transform).transform;
        go.AddComponent<PhysPlayer>().graphics = player.graphics;
        scene.Load();
        return player;
    }

    public static PhonicExample PhonicScene()
    {
        var scene = new SceneBuilder();
        Loader(scene, "Footsteps", "Step1", "Step2", "Step3");
        var walker = scene.Add("Walker");
        walker.transform.position = new Vector3(1, 0, 2);
        var example = walker.AddComponent<PhonicExample>();
        example.footstep = "Footsteps/Random";
        scene.Load();
        return example;
    }

    static int SensorScene(string[] args)
    {
        // Enum.TryParse also accepts digits such as "2", even for undefined values, so the
        // int.TryParse check limits the shape to a name, matched without regard to case.
        if (args.Length == 0 || !Enum.TryParse<VolumetricSensor.Shape>(args[0], true, out var shape) || int.TryParse(args[0], out _))
        {
            Console.WriteLine("unknown shape: " + args.FirstOrDefault() + " (Plane, Sphere, Cube, Cone, Cylinder or Arc)");
            return 1;
        }
        var points = Points(args.Skip(1));
        if (points == null) return 1;
        var scene = new SceneBuilder();
        var sensor = scene.Add("Sensor").AddComponent<VolumetricSensor>();
        sensor.shape = shape;
        // Everything, as a designer sets the mask in the inspector.
        sensor.layerMask = ~0;
        // ToList makes each marker once; their Awake, and with it registration with Sensor, waits
        // for Load.
        var markers = points.Select((p, i) =>
        {
            var marker = scene.Add("Marker " + (i + 1));
            marker.transform.position = p;
            return marker.AddComponent<Marker>();
        }).ToList();
        scene.Load();
        // One frame first, so every script has run Start and its first updates before the single
        // Check.
        Engine.Step();
        sensor.Check();
        foreach (var marker in markers)
            Console.WriteLine($"{marker.GameObject.name} {marker.Position} {(sensor.DetectedObjects.Contains(marker) ? "detected" : "not detected")}");
        return 0;
    }

    static int BoneScene(string[] args)
    {
        var bounds = new[] { "outside", "inside" };
        var directions = new[] { "x", "y", "z" };
        // Each word picks an enum value by its index here, outside 0 and inside 1, x 0, y 1, z 2,
        // which the casts below turn into the enum value with that number.
        if (args.Length < 2 || !bounds.Contains(args[0]) || !directions.Contains(args[1]))
        {
            Console.WriteLine("usage: bone <outside|inside> <x|y|z> x,y,z ...");
            return 1;
        }
        var points = Points(args.Skip(2));
        if (points == null) return 1;
        var scene = new SceneBuilder();
        var collider = scene.Add("Plane Collider").AddComponent<DynamicBonePlaneCollider>();
        collider.m_Bound = (DynamicBoneColliderBase.Bound)Array.IndexOf(bounds, args[0]);
        collider.m_Direction = (DynamicBoneColliderBase.Direction)Array.IndexOf(directions, args[1]);
        scene.Load();
        // As DynamicBone does for each of its particles.
        foreach (var point in points)
        {
            // A copy, since the foreach variable cannot be passed by ref; the original stays for
            // the printed before-and-after pair.
            var p = point;
            collider.Collide(ref p, 0.1f);
            Console.WriteLine($"particle {point} -> {p}");
        }
        collider.gameObject.SendMessage("OnDrawGizmosSelected");
        return 0;
    }

    static List<Vector3> Points(IEnumerable<string> args)
    {
        var points = new List<Vector3>();
        foreach (var arg in args)
        {
            // A part that does not parse becomes NaN, so "1,a,2" fails the check below, as do the
            // text NaN and any count other than three.
            var v = arg.Split(',').Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
            if (v.Length != 3 || v.Any(float.IsNaN))
            {
                Console.WriteLine("not a point x,y,z: " + arg);
                // Callers turn null into exit code 1; no arguments give an empty list and no
                // output lines.
                return null;
            }
            points.Add(new Vector3(v[0], v[1], v[2]));
        }
        return points;
    }
}

/// <summary>Creates objects inactive so their fields can be set; Load then activates them, as a scene load does.</summary>
public class SceneBuilder
{
    readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// A top-level object starts inactive and waits for Load; a child stays active and is only
    /// parented, so it comes alive with its root.
    /// </summary>
    public GameObject Add(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.parent = parent;
        }
        return go;
    }

    public void Load()
    {
        // Roots activate in the order they were added, so an earlier Add wakes first.
        foreach (var root in roots) root.SetActive(true);
    }
}

/// <summary>The sensor example's own sensible object: a marker that registers itself when it wakes.</summary>
public class Marker : MonoBehaviour, ISensible
{
    public Vector3 Position => transform.position;
    public Vector3 FlatPosition => Position.GetFlattened();
    public Quaternion Rotation => transform.rotation;
    public GameObject GameObject => gameObject;
    public Color Color => Color.white;

    void Awake() => Register(this);

    /// <summary>
    /// Both pass on whatever sensible they are given, not necessarily this marker.
    /// </summary>
    public void Register(ISensible sensible) => Sensor.Register(sensible);
    public void Unregister(ISensible sensible) => Sensor.Unregister(sensible);
    public void DrawGizmos() => Sensor.DrawSensibleGizmo(this);
}
