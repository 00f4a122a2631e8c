/*
 * Drives the whole game through Program's BuildScene, Play and State, so each test builds a fresh
 * scene, types input lines and checks the printed state, the sound lines written to the console,
 * or component fields. The helpers join pads, place a duck at a height and run frames until a
 * condition holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;
using State = PlayerController.State;

// One class, so that the tests, which share the engine's statics, run one after another.
public class GameTests
{
    private const string Boost = "1 Jump1 Vertical1=1";
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own writer to search for
    /// sound lines.
    /// </summary>
    public GameTests() => Console.SetOut(output);

    /// <summary>
    /// Frame one leaves MAIN, frame two joins each listed pad, and frame three readies them all and
    /// so starts the round; the last frame lets the new ducks run Start. Ducks come back in join
    /// order.
    /// </summary>
    private static PlayerController[] StartRound(string jumps = "Jump1 Jump2")
    {
        BuildScene();
        foreach (string line in new[] { "1 Jump1", "1 " + jumps, "1 " + jumps, "1" }) Play(line);
        return Engine.All<PlayerController>().ToArray();
    }

    // Puts the duck at height y, lets the triggers see it there and stills it.
    private static Rigidbody Place(PlayerController duck, float y)
    {
        duck.transform.position = new Vector3(duck.transform.position.x, y);
        // Axes keep their values across lines, so both are reset to 0 for this frame.
        Play("1 Horizontal1=0 Vertical1=0");
        duck.GetComponent<Rigidbody>().velocity = Vector3.zero;
        return duck.GetComponent<Rigidbody>();
    }

    private static void RunUntil(Func<bool> done)
    {
        // Stops after 2000 frames, 40 s of game time, so a condition that never holds ends the
        // loop instead of hanging; the asserts after it then fail.
        for (int i = 0; i < 2000 && !done(); i++) Play("1");
    }

    private static string Look(Component c) => c.GetComponent<Renderer>().material.name;

    private static float[] Anchors() => Engine.All<RectTransform>().SelectMany(r => new[] { r.anchorMin.x, r.anchorMax.x }).ToArray();

    [Fact]
    public void StartPlaysTypedLinesAndPrintsTheState()
    {
        Console.SetIn(new StringReader("1 Jump1\n"));
        Main();
        // After the first frame the state is MAIN; the line that is read presses Jump1 and moves
        // the game to READY.
        Assert.Matches("^MAIN, panel MainPanel.*\n(.*\n)*READY, panel ReadyPanel", output.ToString());
    }

    [Fact]
    public void LobbyJoinsAndReadiesPadsAndStartsWithTwoOrMoreAllReady()
    {
        BuildScene();
        Play("1");
        // The first Jump3 only leaves MAIN; the second joins pad 3 as slot 0 with skin
        // counterSprites0.
        Play("1 Jump3");
        Play("1 Jump3");
        Play("1");
        Assert.Contains("slot: No... counterSprites0", State());
        Assert.Equal(new[] { 0.4f, 0.6f }, Anchors());
        Play("1 Jump3");
        Assert.Contains("slot: READY!!!", State());
        Play("1 Jump1");
        Assert.Equal(new[] { 0.3f, 0.5f, 0.5f, 0.7f }, Anchors());
        // Both pads are pressed in one frame: pad 1 becomes ready and pad 3 flips back, so slot 0
        // reads No, slot 1 reads READY!!!, and no round starts.
        Play("1 Jump1 Jump3");
        Assert.Matches("slot: No.*\n.*slot: READY!!!", State());
        Assert.Empty(Engine.All<PlayerController>());
        Play("1 Jump3");
        // The ready panel is hidden once the round starts, so no panel prints, and ducks are
        // listed in join order, pad 3 first.
        Assert.StartsWith("READY, panel , time", State());
        Assert.Matches("duck 3: .*\n.*duck 1: ", State());
    }

    [Fact]
    public void DuckSwimsFloatsAndDivesInWaterAndFacesWhereItTravels()
    {
        PlayerController duck = StartRound()[0];
        // A height of -5 is the centre of the water box, and 5 lies above it.
        Rigidbody body = Place(duck, -5);
        Play("2 Horizontal1=1");
        Assert.Equal("(0.40, 0.40, 0.00)", body.velocity.ToString());
        Assert.True(duck.transform.rotation.y > 0.01f && duck.transform.rotation.z == 0);
        Play("1 Horizontal1=-1 Dive1");
        Assert.Equal("(0.20, -7.40, 0.00)", body.velocity.ToString());
        Assert.True(Math.Abs(duck.transform.rotation.z) > 0.9f);
        Place(duck, 5);
        Play("1 Horizontal1=1 Dive1");
        Assert.Equal("(0.02, -0.20, 0.00)", body.velocity.ToString());
    }

    [Fact]
    public void BoostNeedsWaterOrNearGroundAndThenCoolsDown()
    {
        PlayerController duck = StartRound()[0];
        Rigidbody body = Place(duck, 5);
        Play(Boost);
        Assert.DoesNotContain("duckRocketJump", output.ToString());
        // Height 1 is the spawn height, out of the water.
        Place(duck, 1);
        Play(Boost);
        Assert.Contains("sound: duckRocketJump", output.ToString());
        Assert.Contains("velocity (0.00, 7.80, 0.00), in water False, inBetweenMaterial", State());
        Assert.Contains("bubbleBoostBurstParticles(Clone)", State());
        Play("10");
        Assert.Equal("speedMaterial", Look(duck));
        Play("15");
        Assert.Equal("idleMaterial", Look(duck));
        Place(duck, -5);
        // A boost soon after the last one leaves only 0.2 of upward speed; after 25 more frames
        // the same boost gives 8.2.
        Play(Boost);
        Assert.Equal(0.2f, body.velocity.y, 3);
        Play("25");
        Place(duck, -5);
        Play(Boost);
        Assert.Equal(8.2f, body.velocity.y, 3);
    }

    [Fact]
    public void WaterSplashesOnEnteringAndLeaving()
    {
        PlayerController duck = StartRound()[0];
        RunUntil(() => duck.isInWater);
        Assert.Contains("sound: duckSplash", output.ToString());
        // Prefabs are inactive, so the first active particle system is the splash clone.
        ParticleSystem splash = Engine.All<ParticleSystem>().First();
        // 250 frames are 5 s of game time.
        Play("250");
        Assert.True(splash == null);
        Place(duck, -5);
        output.GetStringBuilder().Clear();
        Place(duck, 5);
        Assert.False(duck.isInWater);
        Assert.Contains("sound: duckSplash", output.ToString());
    }

    [Fact]
    public void WaveComesInAndBlowsTheDuckAwayOnceThenItRespawnsOnCooldown()
    {
        PlayerController duck = StartRound()[0];
        // 250 frames reach 5 s, when the first wave spawns at x -20.
        Play("250");
        Assert.Equal("5", UIManager.instance.timeText.text);
        WaveController wave = Engine.All<WaveController>().Single();
        RunUntil(() => duck.state != State.Alive);
        Assert.True(wave.transform.position.x > -8);
        // A floor kill while the duck is already dying leaves it at 2 lives.
        duck.Kill(GameManager.DeathType.Floor);
        Play("5");
        Assert.Matches("duck 1: DyingWave, lives 2, .*deadDuckMaterial", State());
        Assert.True(duck.transform.position.x < -6 && duck.transform.position.y > 1 && duck.transform.rotation.z != 0);
        RunUntil(() => duck.state == State.Alive);
        // The respawn uses spawnPoints[0] at (-6, 1), with the body at rest.
        Assert.Contains("duck 1: Alive, lives 2, at (-6.00, 1.00, 0.00), velocity (0.00, 0.00, 0.00), in water False, idleMaterial", State());
        Play(Boost);
        Assert.True(duck.GetComponent<Rigidbody>().velocity.y < 0);
        // A wave placed on the duck soon after its respawn takes no life.
        wave.transform.position = duck.transform.position;
        Play("1");
        Assert.Equal(2, duck.numberOfLifesLeft);
        Play("300");
        Assert.True(wave == null);
    }

    [Fact]
    public void FloorKillSubmergesTheDuckAndTheLastDuckWithLivesWins()
    {
        PlayerController[] ducks = StartRound("Jump1 Jump2 Jump3");
        ducks[0].numberOfLifesLeft = ducks[1].numberOfLifesLeft = 1;
        // The floor trigger spans y -12 to -10, and the duck's default box of size 1 at -9.6
        // reaches down to -10.1, so the two overlap at once.
        Place(ducks[0], -9.6f);
        Assert.Equal(State.DyingFloor, ducks[0].state);
        RunUntil(() => ducks[0].transform.position.y < -10);
        Play("1");
        Assert.Equal("deadDuckMaterial", Look(ducks[0]));
        RunUntil(() => ducks[0].state == State.Dead);
        Assert.Matches("^READY(.*\n)*duck 1: Dead, lives 0, at \\(1000.00, 0.00, 0.00\\)", State());
        Place(ducks[1], -9.6f);
        RunUntil(() => ducks[1].state == State.Dead);
        // Pad 3 alone has lives left and wins; its skin is counterSprites2, from join index 2.
        Assert.Matches("^RESULTS, panel ResultsPanel(.*\n)*results: A winner is you! Controller 3 counterSprites2", State());
        // Jump2 in RESULTS destroys the ducks and returns to MAIN.
        Play("1 Jump2");
        Assert.StartsWith("MAIN", State());
        Assert.Empty(Engine.All<PlayerController>());
    }
}
