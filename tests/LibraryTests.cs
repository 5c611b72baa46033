/*
 * Exercises the engine's audio, pad input, sensor and geometry helpers in a simulated engine. Each
 * component is built on an inactive GameObject from Inactive, configured, then activated, so it
 * starts with its settings in place. Time moves only through Engine.Step, and the timing checks
 * imply a step of one sixtieth of a second. Input.Set feeds fake joystick values and Printed
 * returns logged text for the warning checks. Sensors use a static registry, so every test that
 * registers objects unregisters them before it ends.
 */
using System.Collections.Generic;
using System.Linq;
using Arugula;
using Arugula.Audio;
using Arugula.Peripherals;
using Arugula.Prototypical;
using UnityEngine;
using Xunit;

public class PhonicTests : EngineTest
{
    /// <summary>
    /// Builds a loader with one group of silent clips. Each clip is 22050 samples at 44100 Hz, so
    /// it lasts half a second, which the channel-timing test relies on.
    /// </summary>
    PhonicLoader Load(string group, int channels, params string[] clips)
    {
        var go = Inactive("Loader");
        var loader = go.AddComponent<PhonicLoader>();
        var phonicGroup = ScriptableObject.CreateInstance<PhonicGroup>();
        phonicGroup.name = group;
        foreach (var clip in clips) phonicGroup.clips.Add(AudioClip.Create(clip, 22050, 1, 44100, false));
        loader.groups = new[] { phonicGroup };
        loader.maxChannels = channels;
        loader.unloadOnDestroy = true;
        go.SetActive(true);
        return loader;
    }

    [Fact]
    public void PlaysNamedAndRandomClipsWithOptionsOverTheDefaults()
    {
        Load("Sfx", 4, "Beep", "Boop");
        // The group and clip parts of the path match "Sfx" and "Beep" despite different case.
        // Options given here override the defaults, and pitch keeps its default of 1.
        var named = Phonic.Play("SFX/beep", Phonic.Volume(0.5f), Phonic.Position(new Vector3(1, 2, 3)));
        Assert.Equal("Beep", named.clip.name);
        Assert.Equal(0.5f, named.volume);
        Assert.Equal(1f, named.pitch);
        Assert.Contains("play Beep volume 0.50 pitch 1.00 at (1.00, 2.00, 3.00)", Printed());

        // "Random" picks any clip in the group, and volume keeps its default of 1 because only
        // pitch is given.
        var random = Phonic.Play("Sfx/Random", Phonic.Pitch(2));
        Assert.NotSame(named, random);
        Assert.Contains(random.clip.name, new[] { "Beep", "Boop" });
        Assert.Equal(1f, random.volume);
        Assert.Equal(2f, random.pitch);
    }

    [Fact]
    public void ChannelsRunOutUnknownNamesWarnAndUnloadOnDestroy()
    {
        // A name listed twice, in another case, does not stop the group loading.
        var loader = Load("Ui", 2, "Beep", "Boop", "BOOP");
        Assert.NotNull(Phonic.Play("Ui/Beep"));
        Assert.NotNull(Phonic.Play("Ui/Boop"));
        // Both channels are still busy with the first two clips, so this play is refused and
        // returns null.
        Assert.Null(Phonic.Play("Ui/Beep"));

        // A half-second clip frees its channel after half a second.
        for (int i = 0; i < 31; i++) Engine.Step();
        // 31 steps is 31/60 ≈ 0.517 s, just past the 0.5 s clip length, so both earlier channels
        // have freed.
        Assert.NotNull(Phonic.Play("Ui/Beep"));

        // The channel limit can be changed through the static Phonic API after the loader has
        // started.
        Phonic.MaxChannels = 3;
        Assert.NotNull(Phonic.Play("Ui/Beep"));
        Assert.NotNull(Phonic.Play("Ui/Beep"));
        Assert.NotNull(Phonic.Play("Ui/Beep"));
        Assert.Null(Phonic.Play("Ui/Beep"));

        Printed();
        Assert.Null(Phonic.Play("Nowhere/Beep"));
        Assert.Null(Phonic.Play("Ui/Missing"));
        var warnings = Printed();
        // Unknown names are reported in lower case, whatever case was passed in.
        Assert.Contains("No Group named nowhere found!", warnings);
        Assert.Contains("No Clip named missing found!", warnings);

        // Destruction takes effect on the next step, and because unloadOnDestroy was set the group
        // is then no longer found.
        Object.Destroy(loader.gameObject);
        Engine.Step();
        Assert.Null(Phonic.Play("Ui/Boop"));
        Assert.Contains("No Group named ui found!", Printed());
    }
}

public class PadInputTests : EngineTest
{
    PadInput pad;
    PadInput.Device device;

    /// <summary>
    /// xUnit builds a fresh instance for each test, so every test gets its own pad. Only the two
    /// analog names are registered, which is why the input-manager check fails until more are
    /// added.
    /// </summary>
    public PadInputTests()
    {
        Input.axes.UnionWith(new[] { "joystick 1 analog 0", "joystick 1 analog 1" });
        var go = Inactive("Pad");
        pad = go.AddComponent<PadInput>();
        device = new PadInput.Device(1);
        device.Buttons.Add(new PadInput.Device.Button(0, PadInput.ButtonType.A));
        device.Axes.Add(new PadInput.Device.Analog(0, PadInput.AnalogType.LeftStickX) { deadzone = 0.2f });
        device.Axes.Add(new PadInput.Device.Analog(1, PadInput.AnalogType.LeftStickY) { invert = true });
        pad.devices = new List<PadInput.Device> { device };
        go.SetActive(true);
    }

    [Fact]
    public void ReadsButtonEdgesDurationsEventsAndSticks()
    {
        var events = new List<string>();
        var a = PadInput.GetDevice(1).GetButton(PadInput.ButtonType.A);
        a.OnPressed += b => events.Add("pressed");
        a.OnReleased += b => events.Add("released");
        device.OnButtonPressed += (d, b) => events.Add("device");
        PadInput.DeviceButtonDelegate any = (d, b) => events.Add("any");
        PadInput.OnAnyButtonPressed += any;

        Input.Set("joystick 1 button 0", 1);
        Engine.Step();
        Assert.True(a.WasPressed);
        // Handlers run in this order: the button's own event, then the device's, then the static
        // any-button event.
        Assert.Equal(new[] { "pressed", "device", "any" }, events);
        for (int i = 0; i < 30; i++) Engine.Step();
        Assert.False(a.WasPressed);
        Assert.True(a.Pressed);
        // The press frame counts as zero, and 30 more steps at 1/60 s give 0.5 s.
        Assert.Equal(0.5f, a.PressedDuration, 3);
        Input.Set("joystick 1 button 0", 0);
        Engine.Step();
        Assert.True(a.WasReleased);
        Assert.Equal("released", events.Last());
        // The release frame still adds one step, so the total is 31/60 ≈ 0.5167 s.
        Assert.Equal(0.5167f, a.PressedDuration, 3);
        Engine.Step();
        // The duration resets one frame after release.
        Assert.Equal(0, a.PressedDuration);
        PadInput.OnAnyButtonPressed -= any;

        Input.Set("joystick 1 analog 0", 0.1f);
        Input.Set("joystick 1 analog 1", 0.5f);
        Engine.Step();
        // 0.1 is under the 0.2 deadzone and reads 0. The inverted Y axis turns 0.5 into -0.5.
        Assert.Equal(new Vector2(0, -0.5f), device.LeftStick.Value);
        Input.Set("joystick 1 analog 0", 0.3f);
        Engine.Step();
        // A value past the deadzone comes through unscaled.
        Assert.Equal(0.3f, device.LeftStick.X);
        // An axis type with no mapping on the device reads 0.
        Assert.Equal(0, device.GetAxis(PadInput.AnalogType.RightStickX).Value);
    }

    [Fact]
    public void ProfilesRoundTripAsJsonAndTheInputManagerIsChecked()
    {
        var other = new PadInput.Device(2);
        other.Buttons.Add(new PadInput.Device.Button(5, PadInput.ButtonType.B));
        other.Buttons.Add(new PadInput.Device.Button(6, PadInput.ButtonType.X));
        pad.devices.Add(other);

        // Loading device 1's profile onto device 2 replaces device 2's B and X buttons with the
        // single A mapping and copies the axis settings. Device 2 keeps its own index.
        Assert.True(pad.LoadProfileJson(pad.GetProfileJson(1), 2));
        Assert.Equal(2, other.index);
        Assert.Equal(0, other.Buttons.Single().index);
        Assert.Equal(PadInput.ButtonType.A, other.Buttons.Single().type);
        Assert.True(other.Axes[1].invert);
        Assert.Equal(0.2f, other.Axes[0].deadzone);
        // The JSON holds no text containing "LeftStick", so axis types are not written under names
        // such as LeftStickX.
        Assert.DoesNotContain("LeftStick", pad.GetProfileJson(1));

        // Loading fails for an empty object aimed at an index no device has. It also fails for
        // text that is not JSON.
        Assert.False(pad.LoadProfileJson("{}", 3));
        Assert.False(pad.LoadProfileJson("{ not json", 2));

        Assert.False(PadInput.ValidateInputManager());
        for (int n = 1; n <= 4; n++)
            for (int m = 0; m < 10; m++)
                Input.axes.Add($"joystick {n} analog {m}");
        // Validation passes once every name from joystick 1 to 4 and analog 0 to 9 exists.
        Assert.True(PadInput.ValidateInputManager());
    }
}

public class SensorTests : EngineTest
{
    /// <summary>The test's own sensible object.</summary>
    class Dot : ISensible
    {
        public Vector3 Position { get; set; }
        public Vector3 FlatPosition => Position.GetFlattened();
        public Quaternion Rotation => Quaternion.identity;
        public GameObject GameObject { get; } = new GameObject("Dot");
        public Color Color => Color.white;
        /// <summary>
        /// Each dot registers itself in the static Sensor registry, which every sensor in the test
        /// then sees.
        /// </summary>
        public void Register(ISensible sensible) => Sensor.Register(sensible);
        public void Unregister(ISensible sensible) => Sensor.Unregister(sensible);
        public void DrawGizmos() { }
    }

    /// <summary>
    /// A mask of ~0 lets every layer through. The sensor keeps its default transform at the origin.
    /// </summary>
    static VolumetricSensor Make(VolumetricSensor.Shape shape, int mask = ~0)
    {
        var sensor = new GameObject("Sensor").AddComponent<VolumetricSensor>();
        sensor.shape = shape;
        sensor.layerMask = mask;
        return sensor;
    }

    /// <summary>
    /// Each row gives one point that the shape at the origin must contain and one it must not.
    /// </summary>
    [Theory]
    [InlineData(VolumetricSensor.Shape.Plane, 5, 0, 0.5f, 0, 0, 1.5f)]
    [InlineData(VolumetricSensor.Shape.Sphere, 0, 0, 0.5f, 0.5f, 0, 0.5f)]
    [InlineData(VolumetricSensor.Shape.Cube, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 1.5f)]
    [InlineData(VolumetricSensor.Shape.Cone, 0, 0, 0.5f, 0.3f, 0, 0.5f)]
    [InlineData(VolumetricSensor.Shape.Cylinder, 0.5f, 0, 0.5f, 1.5f, 0, 0.5f)]
    [InlineData(VolumetricSensor.Shape.Arc, 0, 0.5f, 0.5f, 0, -0.5f, 0.5f)]
    public void EachShapeDetectsAPointInsideAndNotOneOutside(VolumetricSensor.Shape shape, float ix, float iy, float iz, float ox, float oy, float oz)
    {
        var inside = new Dot { Position = new Vector3(ix, iy, iz) };
        var outside = new Dot { Position = new Vector3(ox, oy, oz) };
        inside.Register(inside);
        outside.Register(outside);
        var sensor = Make(shape);
        Assert.True(sensor.Check());
        // Only the inside dot is detected, even though both dots are registered.
        Assert.Equal(new ISensible[] { inside }, sensor.DetectedObjects);
        inside.Unregister(inside);
        outside.Unregister(outside);
    }

    [Fact]
    public void LayerMaskFiltersAndContinuousSensorsCheckEveryFrame()
    {
        var dot = new Dot { Position = new Vector3(0, 0, 0.5f) };
        dot.GameObject.layer = 8;
        dot.Register(dot);
        // Layer 8 is bit 1 << 8, so the first mask matches. A mask of 1 covers only layer 0.
        Assert.True(Make(VolumetricSensor.Shape.Sphere, 1 << 8).Check());
        Assert.False(Make(VolumetricSensor.Shape.Sphere, 1).Check());

        var sensor = Make(VolumetricSensor.Shape.Sphere, 1 << 8);
        int checks = 0;
        sensor.OnChecked += s => checks++;
        // A sensor that is not continuous does not check on a step, so no event fires and nothing
        // is detected.
        Engine.Step();
        Assert.Equal(0, checks);
        Assert.Empty(sensor.DetectedObjects);
        sensor.continuous = true;
        // Once continuous is set, each step runs one check, so two steps give two checks.
        Engine.Step();
        Engine.Step();
        Assert.Equal(2, checks);
        Assert.Single(sensor.DetectedObjects);
        dot.Unregister(dot);
    }
}

public class GeometryTests : EngineTest
{
    [Fact]
    public void HeadingDropsPitchAndRollAndKeepsYaw()
    {
        // Yaw is 40°, with pitch and roll added after it. The heading keeps only the yaw, (sin
        // 40°, 0, cos 40°) = (0.6428, 0, 0.7660).
        var q = Quaternion.AngleAxis(40, Vector3.up) * Quaternion.AngleAxis(30, Vector3.right) * Quaternion.AngleAxis(20, Vector3.forward);
        var heading = q.GetHeading();
        Assert.Equal(0.6428f, heading.x, 3);
        Assert.Equal(0, heading.y, 3);
        Assert.Equal(0.7660f, heading.z, 3);
        // The heading of a vector drops y. Here x and z already form a unit pair, so x comes back
        // unchanged.
        Assert.Equal(0.6428f, new Vector3(0.6428f, -2, 0.766f).GetHeading().x, 3);
        Assert.Equal(new Vector3(1, 0, 3), new Vector3(1, 2, 3).GetFlattened());
    }

    [Fact]
    public void PlaneColliderKeepsParticlesOnItsSideWhenRotated()
    {
        var collider = new GameObject("Plane").AddComponent<DynamicBonePlaneCollider>();
        // Turned a quarter about z, the collider's up points along -x.
        collider.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        // Rotated a quarter turn about z, the local centre (0, 1, 0) lies at world x = -1, so the
        // plane is x = -1 with its normal toward -x.
        collider.m_Center = new Vector3(0, 1, 0);
        var below = new Vector3(1, 2, 0);
        var above = new Vector3(-3, 2, 0);
        // The point at x = 1 is behind the plane and is moved onto it at x = -1, not 0.1 beyond
        // it. The point at x = -3 is on the kept side and stays.
        collider.Collide(ref below, 0.1f);
        collider.Collide(ref above, 0.1f);
        Assert.Equal(-1, below.x, 4);
        Assert.Equal(-3, above.x, 4);

        // Inside flips the kept side, so the point at x = -3 is now moved to the plane. Its y
        // stays 2 because only the normal component changes.
        collider.m_Bound = DynamicBoneColliderBase.Bound.Inside;
        collider.Collide(ref above, 0.1f);
        Assert.Equal(-1, above.x, 4);
        Assert.Equal(2, above.y, 4);
    }
}
