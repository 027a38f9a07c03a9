/*
 * Plays the demo level through held and pressed inputs. It checks the player's movement and
 * turning, and the sounds of footsteps, bumps, hints and interactions. Positions and angles are
 * checked within ranges because they grow over fixed waits. Most tests run Level first, so the
 * intro narration no longer holds the player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests : Play
{
    [Fact]
    public void IntroHoldsThePlayerPlaysTheErrorCueOnceAndKeepsAnInteraction()
    {
        SceneManager.LoadScene("Casa");
        // During the intro, Vertical does not move the player, and the Interaction and Pulse
        // presses start only one error cue. The interaction pressed early still comes through
        // after the intro, with the desk in state 0.
        Run("wait 0.1", "hold Vertical", "press Interaction", "wait 0.5", "press Pulse", "wait 1");
        Assert.Equal(0f, PlayerAt.z);
        Assert.Equal(1, Count("[FMOD] start event:/sfx/error"));
        Run("wait 2.5");
        Assert.Contains("Interacted(Stay) with: Desk, state is 0", Lines);
    }

    [Fact]
    public void VerticalAcceleratesToTopSpeedAndBrakesWithFootstepsBreathingAndTerrain()
    {
        Level();
        Run("hold Vertical", "wait 1");
        // One second of Vertical puts the player 1.6 to 1.7 forward with breathing speed 1.7.
        // After release the player stops within half a second, between 1.8 and 2, and the feet
        // report terrain 2.
        Assert.InRange(PlayerAt.z, 1.6f, 1.7f);
        Assert.Contains("[FMOD] event:/sfx/breathing speed = 1.7", Lines);
        Assert.Contains("[FMOD] start event:/sfx/feet", Lines);
        Run("release Vertical", "wait 0.5");
        float stopped = PlayerAt.z;
        Run("wait 0.5");
        Assert.Equal(stopped, PlayerAt.z);
        Assert.InRange(stopped, 1.8f, 2f);
        Assert.Contains("[FMOD] event:/sfx/feet terrain = 2", Lines);
    }

    [Fact]
    public void HorizontalStrafesAndRotationTurns()
    {
        Level();
        Run("hold Horizontal", "wait 0.5", "release Horizontal", "hold Rotation", "wait 1");
        // Half a second of Horizontal moves about 0.5 in x, and one second of Rotation turns about
        // 50 degrees.
        Assert.InRange(PlayerAt.x, 0.45f, 0.55f);
        Assert.InRange(Vector3.Angle(Vector3.forward, Find("Player").transform.forward), 49f, 51f);
        var still = PlayerAt;
        Run("release Rotation", "wait 0.1", "hold Vertical", "hold Rotation -1", "wait 0.5");
        // Holding Vertical with Rotation at -1 still moves the player.
        Assert.NotEqual(still, PlayerAt);
    }

    [Fact]
    public void DebugGLocksTurningAfter180DegreesUntilThePlayerStandsStill()
    {
        Level();
        var player = Find("Player").transform;
        // With G pressed, four seconds of turning reach 175 to 180 degrees, where the error cue
        // starts and the facing stays locked for another half second.
        Run("press G", "wait 0.1", "hold Rotation", "wait 4");
        Assert.Contains("[FMOD] start event:/sfx/error", Lines);
        var locked = player.forward;
        Assert.InRange(Vector3.Angle(Vector3.forward, locked), 175f, 180f);
        Run("wait 0.5");
        Assert.Equal(locked, player.forward);
        // After Rotation is released and held again, half a second turns 20 to 30 degrees. That is
        // near the 25 that the 50 degrees a second of the turning test gives.
        Run("release Rotation", "wait 0.1", "hold Rotation", "wait 0.5");
        Assert.InRange(Vector3.Angle(locked, player.forward), 20f, 30f);
    }

    [Theory]
    [InlineData(true, "event:/sfx/bump")]
    [InlineData(false, "event:/narrative/wardrobe")]
    public void BumpingAnObjectPlaysItsBumpOrWhenItNeedsNoInteractionItsNarrative(bool needInteraction, string cue)
    {
        Level();
        // Walking left into the Wardrobe leaves a positive x velocity, away from it, only when
        // interaction is needed; otherwise its narrative starts instead of the bump.
        Get<SoundObject>("Wardrobe")._needInteraction = needInteraction;
        Run("hold Horizontal -1", "wait 1.6", "release Horizontal", "wait 0.1");
        Assert.Contains("[FMOD] start " + cue, Lines);
        Assert.Equal(needInteraction, Find("Player").GetComponent<Rigidbody>().velocity.x > 0f);
    }

    [Fact]
    public void ApproachingAnObjectPlaysItsHintAndNameWhileHoldingThePlayer()
    {
        Level();
        // Nearing the desk starts its hint and its name with hint set to 1, and the player stays
        // held in place for the next second.
        Run("hold Vertical", "wait 1.6");
        Assert.Contains("[FMOD] start event:/hints/desk", Lines);
        Assert.Contains("[FMOD] event:/names/desk hint = 1", Lines);
        Assert.Contains("[FMOD] start event:/names/desk", Lines);
        var held = PlayerAt;
        Run("wait 1");
        Assert.Equal(held, PlayerAt);
    }

    [Fact]
    public void InteractingPlaysTheNarrativeAndRunsTheEffectsOnlyWhileThePrerequisitesAreMet()
    {
        Level();
        var desk = Get<SoundObject>("Desk");
        InteractWithDesk();
        Assert.Contains("[FMOD] start event:/narrative/desk", Lines);
        Assert.Equal(1, desk._interactedQnt);
        // After the first interaction the desk's hint becomes the generic hint cue, and the
        // Wardrobe stops needing an interaction.
        Assert.Equal("event:/sfx/hint", desk._hint);
        Assert.True(desk._interacted);
        Assert.False(Get<SoundObject>("Wardrobe")._needInteraction);
        foreach (var change in new[] { "objects/desk interacting = 1", "narrative/desk times = 1", "objects/desk done = 1", "narrative/desk done = 1", "objects/desk visited = 1" })
            Assert.Contains("[FMOD] event:/" + change, Lines);
        Run("wait 1");
        // The interacting parameter drops back to 0 within a second.
        Assert.Contains("[FMOD] event:/objects/desk interacting = 0", Lines);
        // A second interaction raises the count and the narrative's times to 2, but the effect
        // line appears only once, so the effects did not run again.
        Run("wait 1.5", "press Interaction", "wait 0.1");
        Assert.Equal(2, desk._interactedQnt);
        Assert.Contains("[FMOD] event:/narrative/desk times = 2", Lines);
        Assert.Equal(1, Count("Processou efeito em Player"));
    }
}
