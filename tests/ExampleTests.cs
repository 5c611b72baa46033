/*
 * Runs the bundled example scenes through typed input commands, and the bone gizmo through the
 * host's command line, then checks the printed lines and how the objects move.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ExampleTests : EngineTest
{
    [Fact]
    public void PhonicExamplePlaysAFootstepOnASpaceRelease()
    {
        Program.PhonicScene();
        Do("set space 1; wait 0.1");
        Assert.DoesNotContain("play", Printed());
        Do("set space 0; wait 0.1");
        // The pitch is captured and only checked to lie in 0.8 to 1.2, while volume and position
        // must match exactly.
        var plays = Regex.Matches(Printed(), @"play Step\d volume 1.00 pitch (\S+) at \(1.00, 0.00, 2.00\)");
        Assert.Single(plays);
        Assert.InRange(float.Parse(plays[0].Groups[1].Value, CultureInfo.InvariantCulture), 0.8f, 1.2f);
    }

    [Fact]
    public void PadInputExampleLogsAPressAndAReleaseWithItsDuration()
    {
        Program.PadScene();
        Do("set joystick 1 button 0 1; wait 0.5");
        var pressed = Printed();
        Assert.Contains("[Device 1] Gamepad 1 : [Button 0] A True", pressed);
        Assert.Contains("A Was Pressed", pressed);
        Assert.Contains("gui: A True | B False", pressed);
        Do("set joystick 1 button 0 0; wait 0.1");
        // The button was held across 0.5 s of waits, so the reported duration may print as 0.5 or
        // just under it.
        Assert.Matches(@"\[Device 1\] Gamepad 1 : \[Button 0\] A False : 0\.(5|49)\d*", Printed());
    }

    [Fact]
    public void PhysPlayerMovesInProportionToTheTiltAndEasesToAStop()
    {
        var player = Program.PadScene();
        Do("set joystick 1 analog 0 0.5; wait 0.1");
        // Half tilt on axis 0 gives 2.5 and, below, full tilt gives 5, so the speed follows the
        // tilt.
        Assert.Equal(2.5f, player.body.velocity.magnitude, 3);
        Assert.Equal(90, player.graphics.rotation.eulerAngles.y, 1);
        Do("set joystick 1 analog 1 1; set joystick 1 analog 0 1; wait 0.1");
        // Full tilt on both axes still gives 5, not more, while the facing turns to 45 degrees.
        Assert.Equal(5, player.body.velocity.magnitude, 3);
        Assert.Equal(45, player.graphics.rotation.eulerAngles.y, 1);
        Do("set joystick 1 analog 1 0; set joystick 1 analog 0 0; wait 0.2");
        // With the sticks released the speed is still 2 to 4.9 after 0.2 s, so it slows over time
        // rather than stopping at once.
        Assert.InRange(player.body.velocity.magnitude, 2, 4.9f);
    }

    [Fact]
    public void TheGizmosDrawTheirLines()
    {
        Assert.Equal(0, Program.Main(new[] { "bone", "outside", "y", "0,-1,0", "0,2,0" }));
        var lines = Printed();
        Assert.Contains("particle (0.00, -1.00, 0.00) -> (0.00, 0.00, 0.00)", lines);
        Assert.Contains("particle (0.00, 2.00, 0.00) -> (0.00, 2.00, 0.00)", lines);
        Assert.Contains("gizmo line (0.00, 0.00, 0.00) -> (0.00, 1.00, 0.00) RGBA(1.000, 0.922, 0.016, 1.000)", lines);
        Assert.Equal(0, Program.Main(new[] { "bone", "inside", "x", "2,0,0" }));
        lines = Printed();
        Assert.Contains("particle (2.00, 0.00, 0.00) -> (0.00, 0.00, 0.00)", lines);
        Assert.Contains("gizmo line (0.00, 0.00, 0.00) -> (1.00, 0.00, 0.00) RGBA(1.000, 0.000, 1.000, 1.000)", lines);

        // Clears the world left by the bone runs so the scene builds alone; one of its four lines
        // runs along x = -3 from z = -3 to 3.
        Engine.Reset();
        GameScene.Build();
        var spawner = Printed().Split('\n').Where(l => l.StartsWith("gizmo line")).ToArray();
        Assert.Equal(4, spawner.Length);
        Assert.Contains("gizmo line (-3.00, 0.00, -3.00) -> (-3.00, 0.00, 3.00) RGBA(1.000, 1.000, 1.000, 1.000)", spawner);
    }
}
