/*
 * Tests each player ability by building a scene with Level.Build, which returns the player and
 * takes the abilities to unlock, then feeding scripted input lines through Level.ReadInput and
 * Level.Run and checking the player's position, body, sprite and the scene's named objects. An
 * input line starts with a frame count followed by held keys or stick and mouse values, such as
 * "30 D" or "1 Mouse1=100,500". Because Host.sceneObjects and the frame loop are static, each test
 * rebuilds the scene before driving it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The scene and the frame loop are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game, driven as the example drives it: the scene it builds, frames on held input.
/// </summary>
public class PlayerJobTests
{
    /// <summary>
    /// Set by every test from Level.Build; xUnit makes a new class instance per test, so no player
    /// carries over between tests.
    /// </summary>
    GameObject m_Player;

    Vector3 Position => m_Player.transform.position;
    SpriteRenderer Sprite => m_Player.GetComponent<SpriteRenderer>();

    void Play(params string[] lines)
    {
        foreach (string strLine in lines)
        {
            // Asserting the parse result makes a mistyped script line fail the test instead of
            // running zero frames.
            Assert.True(Level.ReadInput(strLine, out int iFrames));
            Level.Run(iFrames);
        }
    }

    static int Count(string strName)
    {
        // Counts every live object with this name anywhere in the scene, so effects are checked by
        // how many exist at that moment.
        return Host.sceneObjects.Count(sceneObject => sceneObject.name == strName);
    }

    /// <summary>
    /// Runs one frame at a time to sample the player's height after each frame, unlike Play, which
    /// runs a whole line at once.
    /// </summary>
    float PeakHeight(params string[] lines)
    {
        float flPeak = Position.y;
        // The trailing 60 idle frames let the jump finish and land, so the next measurement starts
        // from the floor.
        foreach (string strLine in lines.Append("60"))
        {
            // The parse result is not checked here, unlike in Play.
            Level.ReadInput(strLine, out int iFrames);
            for (int iFrame = 0; iFrame < iFrames; iFrame++)
            {
                Level.Run(1);
                flPeak = Math.Max(flPeak, Position.y);
            }
        }
        return flPeak;
    }

    [Fact]
    public void RunsOnKeysAndStickAlongTheFloor()
    {
        m_Player = Level.Build("gamepad");
        Play("30 D");
        Assert.True(Position.x > 3.0f);
        // A y of 0.5 is the resting height on the upper floor used throughout these tests.
        Assert.Equal(0.5f, Position.y, 3);

        float flX = Position.x;
        Play("30 leftStick=0.2,0");
        // A stick at 0.2 must leave the player within 0.2 units of where it stood, while full left
        // stick below must move it more than 3 units.
        Assert.Equal(flX, Position.x, 0.2);
        Play("30 leftStick=-1,0");
        Assert.True(Position.x < flX - 3.0f);
    }

    [Fact]
    public void JumpsRisesLongerWhenHeldAndRemembersAnEarlyPress()
    {
        m_Player = Level.Build();
        float flShortHop = PeakHeight("3 Space");
        Assert.Equal(0.5f, Position.y, 3);
        float flFullJump = PeakHeight("30 Space");
        Assert.True(flFullJump > flShortHop + 0.5f);
        Assert.True(flShortHop > 1.0f);

        // A press a few frames before landing jumps again on touching down.
        Play("30 Space");
        // Steps single frames through the whole arc until the player is coming down below 0.9, so
        // the press below lands a few frames before touching the floor.
        while (Position.y > 0.9f)
        {
            Play("1");
        }
        Play("1 Space", "5");
        Assert.True(m_Player.GetComponent<Rigidbody2D>().velocity.y > 0.0f);
    }

    [Fact]
    public void FallsOffTheLedgeFasterAndLandsOnTheLowerFloor()
    {
        m_Player = Level.Build();
        Rigidbody2D body = m_Player.GetComponent<Rigidbody2D>();
        Play("40 D", "10");
        Assert.True(body.gravityScale > 1.0f);
        // Gravity is raised past 1 while falling, and the fall speed must stay no faster than 28.
        Assert.True(body.velocity.y < 0.0f && body.velocity.y >= -28.0f);

        Play("60");
        // -3.5 is the lower floor's resting height; gravityScale must return to 1 once grounded.
        Assert.Equal(-3.5f, Position.y, 3);
        Assert.Equal(1.0f, body.gravityScale);
    }

    [Fact]
    public void DoubleJumpChargesHiddenThenBurstsSpinning()
    {
        m_Player = Level.Build("doublejump");
        // Press, release for 5 frames, then press again in the air to start the charge, during
        // which the sprite is hidden and afterimages spawn.
        Play("10 Space", "5", "10 Space");
        Assert.False(Sprite.enabled);
        Assert.True(Count("afterimage") > 0);
        float flChargeHeight = Position.y;

        Play("25 Space D", "10");
        Assert.True(Sprite.enabled);
        Assert.Equal(1, Count("double jump effect"));
        Assert.True(Position.y > flChargeHeight + 1.0f);
        // Moving right spins clockwise.
        Assert.True(m_Player.transform.eulerAngles.z < -10.0f);
    }

    [Fact]
    public void DoubleJumpReleasedEarlyFallsAndIsNotTriedAgainInTheAir()
    {
        m_Player = Level.Build("doublejump");
        // Releasing the second press after a single frame cancels the charge, and the 40-frame
        // hold that follows must not start another in the air.
        Play("10 Space", "5", "10 Space", "1");
        Assert.True(Sprite.enabled);
        Assert.Equal(0, Count("double jump effect"));

        Play("1 Space");
        Assert.True(Sprite.enabled);
        Play("40 Space");
        Assert.Equal(0, Count("double jump effect"));
        Assert.Equal(0.5f, Position.y, 3);
    }

    [Fact]
    public void ShootsTheWallWithBeamImpactDecalAndTint()
    {
        m_Player = Level.Build("shooting");
        Play("1", "1 Mouse1=100,500");
        Assert.Equal(new Color(1.0f, 0.0f, 0.0f), Sprite.color);
        Assert.Equal(1, Count("beam"));
        GameObject impact = Host.sceneObjects.Single(sceneObject => sceneObject.name == "impact");
        // The wall surface is at x = -6, where both the impact and the decal must sit, with the
        // decal parented to the wall.
        Assert.Equal(-6.0f, impact.transform.position.x, 3);
        GameObject decal = Host.sceneObjects.Single(sceneObject => sceneObject.name == "decal");
        Assert.Equal("wall", decal.transform.parent.gameObject.name);
        Assert.Equal(-6.0f, decal.transform.position.x, 3);

        // The red tint, beam and pulse afterimage are short lived; a shot inside 0.55 s does nothing.
        Play("20 Mouse1=100,500");
        Assert.Equal(new Color(0.2f, 0.6f, 1.0f), Sprite.color);
        Assert.Equal(0, Count("beam") + Count("afterimage"));
        Assert.Equal(1, Count("impact"));
        // The second shot adds a second impact but no second decal.
        Play("20 Mouse1=800,900");
        Assert.Equal(2, Count("impact"));
        Assert.Equal(1, Count("decal"));
    }

    [Fact]
    public void LockedAbilitiesDoNothing()
    {
        m_Player = Level.Build();
        Play("50 F", "1", "1 Mouse1=100,500", "10 Space", "5", "30 Space");
        Assert.True(Sprite.enabled);
        Assert.Equal(0, Count("portal") + Count("impact") + Count("afterimage") + Count("double jump effect"));
    }

    [Fact]
    public void PortalIsPlacedByAHoldAndUsedByATap()
    {
        m_Player = Level.Build("portals");
        Play("50 F", "1", "30 D", "1 F", "1");
        Assert.Equal(0.0f, Position.x, 3);
        Assert.Equal(1, Count("teleport effect"));
        Assert.Equal(1, Count("teleport exit effect"));
    }

    [Fact]
    public void ANewPortalReplacesTheOldAndItsReleaseDoesNotTeleport()
    {
        m_Player = Level.Build("portals");
        Play("50 F", "1", "30 D", "50 F", "1");
        GameObject portal = Host.sceneObjects.Single(sceneObject => sceneObject.name == "portal");
        Assert.True(portal.transform.position.x > 3.0f);
        Assert.Equal(0, Count("teleport effect"));
    }

    [Fact]
    public void DecalKeepsFullColourThenFadesThenIsGone()
    {
        m_Player = Level.Build("shooting");
        Play("1 Mouse1=100,500");
        SpriteRenderer decal = Host.sceneObjects.Single(sceneObject => sceneObject.name == "decal").GetComponent<SpriteRenderer>();
        // Frame counts add up: full alpha after 175 frames, partly faded after 415, and removed
        // after 665.
        Play("175");
        Assert.Equal(1.0f, decal.color.a);
        Play("240");
        Assert.InRange(decal.color.a, 0.1f, 0.9f);
        Play("250");
        Assert.Equal(0, Count("decal"));
    }

    [Fact]
    public void RumbleRequestsAddUpAndEachEndsAfterItsDuration()
    {
        m_Player = Level.Build("gamepad", "shooting", "doublejump");
        Gamepad gamepad = Gamepad.current;
        Play("10 aButton", "5", "30 aButton");
        // The expected 1.22 is the 0.8 already running plus 0.42 from the shot; 8 frames later the
        // right motor is back to 0.8 and after 20 more both motors have stopped.
        Assert.Equal(0.8f, gamepad.leftMotorSpeed, 3);
        Play("1 rightStick=-1,0");
        Assert.Equal(1.22f, gamepad.leftMotorSpeed, 3);
        Assert.Equal(1.22f, gamepad.rightMotorSpeed, 3);
        Play("8");
        Assert.Equal(0.8f, gamepad.rightMotorSpeed, 3);
        Play("20");
        Assert.Equal(0.0f, gamepad.leftMotorSpeed);
    }

    [Fact]
    public void CursorIsConfinedAndHiddenOnlyWithAGamepad()
    {
        m_Player = Level.Build();
        Play("1");
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        Assert.True(Cursor.visible);
        // Rebuilding with the gamepad unlocked hides the cursor, which stays visible without one.
        m_Player = Level.Build("gamepad");
        Play("1");
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void EscapeQuitsTheRun()
    {
        StringWriter output = new StringWriter();
        // Program.Main reads its script from standard input, so the run is fed through
        // Console.SetIn and its printed lines are captured through Console.SetOut.
        Console.SetIn(new StringReader("1\n1 Escape\n1\n"));
        Console.SetOut(output);
        Assert.Equal(0, Program.Main(new string[0]));
        Assert.EndsWith("quit", output.ToString().Trim());
        Assert.Equal(3, output.ToString().Trim().Split('\n').Length);
    }
}
