/*
 * Plays the example's level frame by frame and checks walking, jumping, throwing, pickup,
 * cooldowns and the level's triggers through the scripts they drive. Each test's constructor
 * clears the quit flag, then registers and loads scene 0 afresh, which empties Engine.scene. It
 * then plays one empty frame so that every script's Start has run before any key is held. Play
 * holds the same keys on every frame it plays, so a key counts as pressed only on the first of
 * those frames, and only if the call before did not hold it too. Nothing resets Time.time, so it
 * keeps rising from test to test.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// Each test plays frames on the example's level through the scripts of src/, one class so that
// they run one at a time on the engine's single scene.
public class JobTests
{
    /// <summary>
    /// The velocity one frame of gravity takes away: 9.81 / 60 ≈ 0.1635.
    /// </summary>
    static readonly float Gravity = Engine.Gravity * Time.deltaTime;
    readonly GameObject player;
    readonly PlayerScript playerScript;

    public JobTests()
    {
        Application.quitRequested = false;
        Example.Register();
        SceneManager.LoadScene(0);
        player = GameObject.FindWithTag("Player");
        playerScript = player.GetComponent<PlayerScript>();
        Engine.Step();
    }

    static GameObject Mini => GameObject.FindWithTag("Mini");
    Vector3 Position => player.transform.position;
    Vector2 Velocity => playerScript.rb.velocity;

    static void Play(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(keys);
        }
    }

    void PlaceAndPlay(float x)
    {
        // At y 0.5, the player's 1 by 1 box sits on the ground top, and the one frame lets
        // triggers at x fire.
        player.transform.position = new Vector3(x, 0.5f);
        Play(1);
    }

    [Fact]
    public void WalkMovesAtSpeedAndFacingFlipsOnlyOnTheGround()
    {
        Play(30, KeyCode.RightArrow);
        // At 5 units a second, 30 frames of 1/60 move the player 2.5.
        Assert.Equal(2.5f, Position.x, 3);
        Play(1, KeyCode.LeftArrow);
        Assert.Equal(-5, Velocity.x);
        // A scale of -2 means the player now faces left.
        Assert.Equal(-2, player.transform.localScale.x);
        Play(1, KeyCode.Space);
        Play(5, KeyCode.RightArrow);
        Assert.Equal(-2, player.transform.localScale.x);
    }

    [Fact]
    public void JumpLiftsAndGravityBringsThePlayerBack()
    {
        Play(1, KeyCode.Space);
        // Update sets 8, and the physics that follows in the same frame subtracts one frame of
        // gravity, giving about 7.84.
        Assert.Equal(8 - Gravity, Velocity.y, 3);
        Play(120);
        // 120 frames are two seconds, more than the roughly 1.63 s a jump of 8 takes to come down.
        Assert.Equal(0.5f, Position.y, 3);
    }

    [Fact]
    public void ThrowOnTheGroundPutsTheCompanionTwoAboveFlyingAtFiveTimesFacing()
    {
        // Respawning leaves the player carrying, as the death plane test shows, so there is a
        // companion to throw.
        playerScript.RespawnPlayer();
        Play(1, KeyCode.RightArrow);
        // The first frame turns the player to face right at scale 2, so the throw flies at 5 × 2 =
        // 10. RightArrow is still held, so only W is newly pressed.
        Play(1, KeyCode.RightArrow, KeyCode.W);
        Assert.False(playerScript.miniState);
        Assert.Equal(Position.y + 2, Mini.transform.position.y, 0.1f);
        Assert.Equal(10, Mini.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void ThrowInTheAirStandingStillBouncesThePlayerAndMovingThrowsAhead()
    {
        playerScript.RespawnPlayer();
        Play(1, KeyCode.Space);
        Play(10);
        float y = Position.y;
        Play(1, KeyCode.W);
        Assert.Equal(y - 1, Mini.transform.position.y, 0.1f);
        Assert.True(Mini.GetComponent<Rigidbody2D>().velocity.y < -5);
        // A throw straight down bounces the player up to 12, less one frame of gravity.
        Assert.Equal(12 - Gravity, Velocity.y, 3);

        playerScript.RespawnPlayer();
        Play(1, KeyCode.RightArrow, KeyCode.Space);
        Play(10, KeyCode.RightArrow);
        Play(1, KeyCode.RightArrow, KeyCode.W);
        Assert.Equal(Position.x + 1, Mini.transform.position.x, 0.1f);
        Assert.Equal(Position.y + 2, Mini.transform.position.y, 0.1f);
    }

    [Fact]
    public void PickupInReachCarriesTheCompanionAndOutOfReachDoesNothing()
    {
        // The companion at x 3 is out of reach of the player at 0, so the first press does
        // nothing.
        Play(1, KeyCode.LeftShift);
        Assert.NotNull(Mini);
        Assert.False(playerScript.miniState);
        // 20 frames at 5 units a second move the player about 1.67, bringing the companion within
        // reach.
        Play(20, KeyCode.RightArrow);
        Play(1, KeyCode.LeftShift);
        Assert.Null(Mini);
        Assert.True(playerScript.miniState);
    }

    [Fact]
    public void ShoutBoostPushesUpAndSidewaysThenDecays()
    {
        playerScript.RespawnPlayer();
        Play(1, KeyCode.V);
        Assert.Equal(6 - Gravity, Velocity.y, 3);
        Play(1);
        // The sideways push shows only a frame after the press, and then shrinks by 2 each frame.
        Assert.Equal(-30, Velocity.x);
        Play(1);
        Assert.Equal(-28, Velocity.x);
    }

    [Fact]
    public void WAndVDoNothingWhileNotCarrying()
    {
        Play(1, KeyCode.W, KeyCode.V);
        Assert.Single(Engine.scene, o => o.tag == "Mini");
        Assert.Equal(new Vector2(0, 0), Velocity);
    }

    [Fact]
    public void KickHopsTheCompanionTowardThePlayerCappedAtTwenty()
    {
        var body = Mini.GetComponent<Rigidbody2D>();
        Play(1, KeyCode.E);
        // The companion at x 3 hops toward the player at 0, which gives -2 on x.
        Assert.Equal(new Vector2(-2, 2 - Gravity), body.velocity);
        // Set above the cap, so the next frame shows the clamp to 20.
        body.velocity = new Vector2(0, 50);
        Play(1);
        Assert.Equal(20 - Gravity, body.velocity.y, 3);
    }

    [Fact]
    public void SpaceAndEDoNothingInTheAir()
    {
        Play(1, KeyCode.Space);
        Play(5);
        float vy = Velocity.y;
        Play(1, KeyCode.Space, KeyCode.E);
        // Only gravity changes the player, which shows that the jump was refused in the air.
        Assert.Equal(vy - Gravity, Velocity.y, 3);
        Assert.Equal(new Vector2(0, 0), Mini.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void ShoutZoneLaunchesThePlayerInsideAndShowsItsCooldown()
    {
        var zone = Object.FindObjectOfType<MiniShoutScript>().GetComponent<Animator>();
        // At x 0 the player is outside the zone, which spans x 7 to 9, so nothing happens.
        Play(1, KeyCode.LeftControl);
        Assert.Equal(0, Velocity.y);
        PlaceAndPlay(8);
        Play(1, KeyCode.LeftControl);
        Assert.Equal(8 - Gravity, Velocity.y, 3);
        // A four-second cooldown that has already run down one frame.
        Assert.Equal(4 - Time.deltaTime, zone.GetFloat("Cooldown"), 3);
    }

    [Fact]
    public void CooldownsRefuseASecondShoutOrKick()
    {
        var body = Mini.GetComponent<Rigidbody2D>();
        Play(1, KeyCode.E);
        Play(20);
        // Twenty-one frames after a kick, the companion is falling and a second kick is refused.
        Play(1, KeyCode.E);
        Assert.True(body.velocity.y < 0);
        Play(20);
        Play(1, KeyCode.E);
        // Forty-two frames after the first kick, the cooldown has passed and the kick works again.
        Assert.Equal(2 - Gravity, body.velocity.y, 3);

        PlaceAndPlay(8);
        Play(1, KeyCode.LeftControl);
        // Sixty frames are only one second of the zone's four-second cooldown.
        Play(60);
        PlaceAndPlay(8);
        Play(1, KeyCode.LeftControl);
        Assert.Equal(0, Velocity.y);

        playerScript.RespawnPlayer();
        Play(1, KeyCode.V);
        Play(30);
        Play(1, KeyCode.V);
        Assert.True(Velocity.y < 1);
    }

    [Fact]
    public void CheckpointBecomesTheRespawnPoint()
    {
        PlaceAndPlay(11);
        // From x 11 the solid 1 by 1 box falls short of the checkpoint at 12, so only the player's
        // 3-wide trigger box reaches it.
        Assert.Equal(new Vector2(12, 1), playerScript.checkPointPos);
    }

    [Fact]
    public void DeathPlaneUnderThePlayerOrTheCompanionRespawnsThePlayerCarrying()
    {
        // x 45.5 lies over the gap between the ground pieces, which end at 44 and start at 47, so
        // the player falls to the death plane.
        player.transform.position = new Vector3(45.5f, -3);
        Play(40);
        // No checkpoint was touched, so the respawn is at the start.
        Assert.Equal(new Vector3(0, 0.5f), Position);
        Assert.True(playerScript.miniState);

        Play(1, KeyCode.W);
        // The throw leaves the companion in the scene, and moving the player to x 5 keeps it from
        // being picked up again.
        PlaceAndPlay(5);
        Mini.transform.position = new Vector3(45.5f, -3);
        Play(80);
        Assert.Equal(new Vector3(0, 0.5f), Position);
        Assert.Null(Mini);
    }

    [Fact]
    public void SpikesBounceTheCompanionAndRespawnThePlayer()
    {
        Mini.transform.position = new Vector3(36, 1);
        Play(40);
        Assert.True(Mini.transform.position.y > 3);
        PlaceAndPlay(34);
        Assert.Equal(new Vector3(0, 0.5f), Position);
    }

    [Fact]
    public void CompanionButtonsRemoveADoorAndShowAHiddenOne()
    {
        var door = Object.FindObjectOfType<ButtonCode>().relatedDoor;
        var hidden = Object.FindObjectOfType<EnableDoorCode>().relatedDoor;
        Mini.transform.position = new Vector3(25, 0.5f);
        Play(1);
        // The overloaded == counts a destroyed object as null.
        Assert.True(door == null);
        Assert.False(hidden.activeSelf);
        Mini.transform.position = new Vector3(31, 0.5f);
        Play(1);
        Assert.True(hidden.activeSelf);
    }

    [Fact]
    public void PlayerButtonsRemoveADoorAndShowAHiddenOne()
    {
        var door = Object.FindObjectOfType<PlayerDestroyButton>().relatedDoor;
        var hidden = Object.FindObjectOfType<PlayerButton>().relatedDoor;
        PlaceAndPlay(15);
        Assert.True(door == null);
        Assert.False(hidden.activeSelf);
        PlaceAndPlay(20);
        Assert.True(hidden.activeSelf);
    }

    [Fact]
    public void LevelEndLoadsTheEndScreen()
    {
        // Starting at x 53 and walking right, the player's box meets LevelEnd's face at 54.5
        // within 30 frames.
        PlaceAndPlay(53);
        Play(30, KeyCode.RightArrow);
        Assert.Equal(1, SceneManager.current);
    }

    [Fact]
    public void PlayAgainLoadsTheLevelAsItStarted()
    {
        PlaceAndPlay(15);
        SceneManager.LoadScene(1);
        // The click runs first, and then one frame is played in the level it loads.
        Example.Run(new StringReader("PlayAgain"));
        Assert.Equal(0, SceneManager.current);
        Assert.Equal(new Vector3(0, 0.5f), GameObject.FindWithTag("Player").transform.position);
        // The door destroyed before the click is back, since the level was built anew.
        Assert.True(Object.FindObjectOfType<PlayerDestroyButton>().relatedDoor != null);
    }

    [Fact]
    public void CloseQuitsAndTheExampleEnds()
    {
        SceneManager.LoadScene(1);
        var input = new StringReader("Close\nRight");
        Example.Run(input);
        Assert.True(Application.quitRequested);
        // The loop breaks on the quit before it reads the line after Close.
        Assert.Equal("Right", input.ReadLine());
    }
}
