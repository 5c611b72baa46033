/*
 * Plays the built game scene through simulated gamepad input and engine steps, checking the round
 * timer, the win and endless modes, item drops and pickups, the hint and the octopus. Each test
 * builds a fresh scene in its constructor on the empty world the base class provides. The helpers
 * start rounds with the crab moved to x = 40, and sheltered rounds keep the octopus off it. Button
 * 7 starts a game and button 0 toggles endless mode; each press is held, then released for 0.05 s,
 * so both edges reach the game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : EngineTest
{
    const string PressStart = "set joystick 1 button 7 1; wait 0.05; set joystick 1 button 7 0; wait 0.05";
    const string PressA = "set joystick 1 button 0 1; wait 0.05; set joystick 1 button 0 0; wait 0.05";
    readonly GameScene game;

    public GameTests() => game = GameScene.Build();

    GameObject Title => game.messages[0];
    GameObject End => game.messages[1];
    GameObject Win => game.messages[2];
    GameObject Endless => game.messages[3];
    /// <summary>
    /// Only items active in the hierarchy are found, so items parked in a pool do not count.
    /// </summary>
    CollectibleItem[] Items => Object.FindObjectsOfType<CollectibleItem>();

    /// <summary>Starts a round with the crab away from the opening drop, where no item touches or tempts it.</summary>
    void StartAway()
    {
        // The freshly built scene runs one step before the crab is placed.
        Engine.Step();
        game.crab.transform.position = new Vector3(40, 0, 0);
        Do(PressStart);
    }

    /// <summary>A sheltered game that ends after the given seconds; then back at the title, the crab moves away again.</summary>
    void PlayAGameThatEndsAfter(float seconds)
    {
        StartAway();
        // Sheltering keeps the octopus away, so the game lasts until EndGame; the 8.1 s wait then
        // covers the end screen until the title returns.
        game.crab.ToggleShell(true);
        Program.Wait(seconds);
        game.manager.EndGame();
        Do("wait 8.1");
        Assert.True(Title.activeSelf);
        game.crab.transform.position = new Vector3(40, 0, 0);
    }

    /// <summary>An item dropped as the spawner does, next to the crab.</summary>
    void Touch(CollectibleItem item, float value, int size)
    {
        // The item is placed 0.3 units beside the crab, and one 0.05 s wait lets the touch
        // register.
        item.Initialize(value, size, 0);
        item.transform.position = game.crab.transform.position + new Vector3(0.3f, 0, 0);
        Do("wait 0.05");
    }

    [Fact]
    public void TitleThenStartBeginsARound()
    {
        Do("wait 0.1");
        Assert.True(Title.activeSelf);
        Assert.False(game.bar.gameObject.activeInHierarchy);
        Assert.Contains("| Title | bar hidden | size 1 | no hint |", game.Status());
        Do(PressStart);
        Assert.False(Title.activeSelf);
        Assert.True(game.manager.IsPlaying);
        Assert.Equal(new Color(0, 1, 0), game.bar.color);
        // After roughly 0.05 to 0.1 s of a round that grows the crab at 10 s, a fill near 0.01
        // falls in this range.
        Assert.InRange(game.bar.fillAmount, 0.005f, 0.02f);
        Assert.Equal(5, Printed().Split('\n').Count(l => l.StartsWith("play Drop")));
        Assert.True(game.hint.enabled);
    }

    [Fact]
    public void TheStickMovesAndTurnsTheCrabAtFullSpeedThenEasesToAStop()
    {
        Do(PressStart + "; set joystick 1 analog 0 0.5; wait 1");
        // Half tilt already gives the full speed of 4, and after about 1 s, acceleration included,
        // the crab has covered 3.5 to 4.1 units.
        Assert.Equal(4, game.crabBody.velocity.magnitude, 3);
        Assert.InRange(game.crab.transform.position.x, 3.5f, 4.1f);
        Assert.Equal(90, game.crab.transform.rotation.eulerAngles.y, 0);
        // Tilts of 0.1 on both axes leave the facing at 90 degrees while the speed eases down into
        // 0.1 to 1.5.
        Do("set joystick 1 analog 0 0.1; set joystick 1 analog 1 0.1; wait 0.5");
        Assert.InRange(game.crabBody.velocity.magnitude, 0.1f, 1.5f);
        Assert.Equal(90, game.crab.transform.rotation.eulerAngles.y, 0);
    }

    [Fact]
    public void TheRoundTimerWarnsThenGrowsTheCrab()
    {
        StartAway();
        game.crab.ToggleShell(true);
        // Counted from the round start: yellow at 5 s, red at 7.5 s, and growth at 10 s, which
        // turns the bar green again, drops the shell and raises the spawner's maxSize to 4 and the
        // octopus speed to 1.02.
        Do("wait 5");
        Assert.Equal(new Color(1, 1, 0), game.bar.color);
        Assert.Equal("Warning", game.hint.sprite.name);
        Do("wait 2.5");
        Assert.Equal(new Color(1, 0, 0), game.bar.color);
        Assert.Equal("Danger", game.hint.sprite.name);
        Printed();
        Do("wait 2.5");
        Assert.Contains("play Grow", Printed());
        Assert.Equal("2", game.sizeCounter.text);
        Assert.False(game.crab.IsShelled);
        Assert.Equal(new Color(0, 1, 0), game.bar.color);
        Assert.Equal(4, game.spawner.maxSize);
        Assert.Equal(1.02f, game.octopus.moveSpeed, 4);
    }

    [Fact]
    public void ReachingTheWinSizeWinsAndReturnsToTheTitle()
    {
        // With a win size of 2 the first growth, at 10 s, wins.
        game.manager.winCondition = 2;
        StartAway();
        game.crab.ToggleShell(true);
        Do("wait 10");
        Assert.True(Win.activeSelf);
        Assert.False(game.manager.IsPlaying);
        Assert.Contains("play Win", Printed());
        // The win screen lasts 10 s: still up after 9.8 s, gone after 10.
        Do("wait 9.8");
        Assert.False(Title.activeSelf);
        Do("wait 0.2");
        Assert.True(Title.activeSelf);
        Assert.False(Win.activeSelf);
        Assert.Equal("1", game.sizeCounter.text);
    }

    [Fact]
    public void ATogglesEndlessModeOnlyBetweenGamesAndEndlessNeverWins()
    {
        game.manager.winCondition = 2;
        Do(PressA);
        Assert.True(Endless.activeSelf);
        Do(PressA);
        Assert.False(Endless.activeSelf);
        game.crab.transform.position = new Vector3(40, 0, 0);
        // A pressed during a game leaves endless mode on, and reaching size 2 then neither wins
        // nor ends the game.
        Do(PressA + "; " + PressStart + "; " + PressA);
        Assert.True(Endless.activeSelf);
        game.crab.ToggleShell(true);
        Do("wait 10");
        Assert.Equal("2", game.sizeCounter.text);
        Assert.True(game.manager.IsPlaying);
        Assert.False(Win.activeSelf);
    }

    [Fact]
    public void ItemsDropFromPoolsFadeExpireAndAllReturnAtTheEnd()
    {
        // Delays of 1000 s keep the octopus waiting through this test.
        game.octopus.minDelay = game.octopus.maxDelay = 1000;
        StartAway();
        var opening = Items;
        Assert.Equal(5, opening.Length);
        Assert.All(opening, i => Assert.InRange(i.Size, 1, 2));
        Assert.All(opening, i => Assert.Equal(i.Size * 10, i.Value));
        Assert.All(opening, i => Assert.InRange(i.transform.position.x, -3, 3));
        Do("wait 6.1");
        // By 6.1 s a trash item worth -10 has dropped and more than seven items are active.
        Assert.Contains(Items, i => i.Value == -10);
        Assert.True(Items.Length > 7);

        // The opening shells live 18 to 30 s and fade for their last 5.
        var item = opening[0];
        var renderer = item.GetComponent<MeshRenderer>();
        Do("wait 6.7");
        Assert.True(item.gameObject.activeSelf);
        Assert.Equal(1, renderer.color.a);
        // The item has been out about 12.8 s here, so a lifetime of 18 to 30 s leaves about 5.2 to
        // 17.2 s, the range checked below; the 40 s cap stops the loop if it never expires.
        float lowest = 1, t = Time.time;
        while (item.gameObject.activeSelf && Time.time < 40)
        {
            Engine.Step();
            if (item.gameObject.activeSelf) lowest = System.Math.Min(lowest, renderer.color.a);
        }
        Assert.InRange(Time.time - t, 5, 17.2f);
        Assert.InRange(lowest, 0, 0.1f);
        // Back in its pool the item's alpha is 1 again, after falling to 0.1 or below during the
        // fade.
        Assert.Equal(1, renderer.color.a);

        game.manager.EndGame();
        Do("wait 0.1");
        Assert.Empty(Items);
    }

    [Fact]
    public void TouchingAnItemTooSmallWornOrWorseThanTheShell()
    {
        StartAway();
        var items = Items;
        game.crab.Grow();
        Printed();
        // The crab is size 2 after Grow, so a size 1 item is too small.
        Touch(items[0], 10, 1);
        Assert.Equal("TooSmall", game.hint.sprite.name);
        Assert.Contains("play Nope", Printed());
        Assert.False(game.crab.IsShelled);

        // A size 3 item fits: it leaves the world and exactly one shell model, the one at its
        // modelIndex, shows on the crab.
        Touch(items[1], 30, 3);
        Assert.True(game.crab.IsShelled);
        Assert.False(items[1].gameObject.activeSelf);
        Assert.True(game.crab.shellStates[items[1].modelIndex].activeSelf);
        Assert.Single(game.crab.shellStates, s => s.activeSelf);
        Assert.Contains("play Shell", Printed());

        // While already shelled, a fitting size 2 item is refused and stays in the world.
        Touch(items[2], 20, 2);
        Assert.Equal("AlreadyHaveOne", game.hint.sprite.name);
        Assert.Contains("play Nope", Printed());
        Assert.True(items[2].gameObject.activeSelf);

        game.crab.ToggleShell(false);
        // Trash is still taken as a shell but sets the speed modifier to 0.25, so full tilt gives
        // 4 × 0.25 = 1.
        Touch(items[3], -10, 3);
        Assert.True(game.crab.IsShelled);
        Assert.Contains("play Trash", Printed());
        Assert.Equal(0.25f, game.crab.SpeedModifier);
        Do("set joystick 1 analog 0 1; wait 0.1");
        Assert.Equal(1, game.crabBody.velocity.magnitude, 3);
    }

    [Fact]
    public void TheHintShowsNearAFittingItem()
    {
        StartAway();
        var item = Items[0];
        item.Initialize(10, 1, 0);
        // At 46 the item is 6 units from the crab and gives no JustRight hint, while at 44, 4
        // units away, it does; the sprite may still be null here.
        item.transform.position = new Vector3(46, 0, 0);
        Do("wait 0.1");
        Assert.NotEqual("JustRight", game.hint.sprite?.name);
        item.transform.position = new Vector3(44, 0, 0);
        Do("wait 0.1");
        Assert.Equal("JustRight", game.hint.sprite.name);
        Assert.True(game.hint.enabled);
    }

    [Fact]
    public void TheOctopusHuntsTheExposedCrabRetreatsFromAShelteredOneAndEndsTheGame()
    {
        Engine.Step();
        // The octopus starts at x = 10, as checked below, so the crab at x = 6 is 4 units from it.
        game.crab.transform.position = new Vector3(6, 0, 0);
        Do(PressStart + "; wait 4");
        var octopus = game.octopus.transform;
        Assert.True(octopus.position.x < 9.9f);
        Assert.True(game.octopus.GetComponent<Rigidbody>().velocity.x < 0);

        // Sheltering turns the octopus back, and the game does not end.
        game.crab.ToggleShell(true);
        Do("wait 0.5");
        Assert.True(game.octopus.GetComponent<Rigidbody>().velocity.x > 0);
        Assert.False(End.activeSelf);

        game.crab.ToggleShell(false);
        while (!End.activeSelf && Time.time < 20) Engine.Step();
        Assert.True(End.activeSelf);
        Assert.False(game.manager.IsPlaying);
        Assert.Contains("play Dead", Printed());
        // 1.6 s after the end the inner octopus model sits at local y 0; 8.1 s after the end the
        // title is back, with the octopus at x = 10 and its model at y 3.
        Do("wait 1.6");
        Assert.Equal(0, game.octopus.octopus.transform.localPosition.y, 3);
        Do("wait 6.5");
        Assert.True(Title.activeSelf);
        Assert.False(End.activeSelf);
        Assert.Equal(new Vector3(10, 0, 0), octopus.position);
        Assert.Equal(3, game.octopus.octopus.transform.localPosition.y, 3);

        // The next game's octopus waits again before it hunts.
        game.crab.transform.position = new Vector3(6, 0, 0);
        Do(PressStart + "; wait 0.5");
        Assert.Equal(Vector3.zero, game.octopus.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void TheNextGameStartsItsTrashTimerAfresh()
    {
        // Trash every 4 s.
        game.spawner.minSpawnInterval = game.spawner.maxSpawnInterval = 2;
        // If the trash timer carried over, the first game's 3 s plus the second game's first 1.5 s
        // would pass the 4 s mark and drop trash.
        PlayAGameThatEndsAfter(3);
        Do(PressStart + "; wait 1.5");
        Assert.DoesNotContain(Items, i => i.Value < 0);
    }

    [Fact]
    public void AGameEndedAfterTheWarningWarnsAgainInTheNextOne()
    {
        // Ending at 5.5 s passes the 5 s warning, yet the next game must show yellow and Warning
        // again at 5.5 s.
        PlayAGameThatEndsAfter(5.5f);
        Do(PressStart);
        game.crab.ToggleShell(true);
        Do("wait 5.5");
        Assert.Equal(new Color(1, 1, 0), game.bar.color);
        Assert.Equal("Warning", game.hint.sprite.name);
    }

    [Fact]
    public void EachGameShowsTheNekkidHintAtItsStart()
    {
        StartAway();
        Assert.True(game.hint.enabled);
        Assert.Equal("Nekkid", game.hint.sprite.name);
        game.manager.EndGame();
        Do("wait 8.1");
        game.crab.transform.position = new Vector3(40, 0, 0);
        Do(PressStart);
        Assert.True(game.hint.enabled);
        Assert.Equal("Nekkid", game.hint.sprite.name);
    }
}
