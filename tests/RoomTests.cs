/*
 * Drives the bedroom level through a scripted play harness and checks the log it produces. Each
 * test loads the level, feeds key presses, held axes and waits through Run, then inspects the
 * logged FMOD parameter, event and bus lines and the game's messages. The tests cover the
 * background parameters, angle bucketing, narrative replay, the order of a pulse scan and how it
 * is stopped, scan validation errors, and the T and R debug keys.
 */
using UnityEngine;
using Xunit;

public class RoomTests : Play
{
    [Fact]
    public void RoomBackgroundStartsWithItsStateAndIdAndFacingTheGoalExactlyIsStraightAhead()
    {
        Level();
        Run("wait 0.1");
        Assert.Contains("[FMOD] event:/bg/bedroom solved = 0", Lines);
        Assert.Contains("[FMOD] event:/bg/bedroom cutscene = 1", Lines);
        Assert.Contains("Room Goal: Desk(0)", Lines);
        Assert.Contains("[FMOD] event:/bg/bedroom angDir = 4", Lines);
        Assert.Contains("[FMOD] event:/bg/bedroom proxObjective = 1.0769231", Lines);
    }

    [Fact]
    public void AngDirBucketsTheAngleToTheGoal()
    {
        Level();
        // Each angle is paired with its expected bucket. The bucket falls from 4 at 5 degrees to 0
        // at 150 degrees as the player turns away from the goal.
        foreach (var (angle, bucket) in new[] { (5f, 4), (20f, 3), (60f, 2), (110f, 1), (150f, 0) })
        {
            Find("Player").transform.rotation = Quaternion.AngleAxis(angle, Vector3.up);
            Run("wait 0.1");
            Assert.Equal("[FMOD] event:/bg/bedroom angDir = " + bucket, Last("[FMOD] event:/bg/bedroom angDir"));
        }
        Find("Player").transform.rotation = Quaternion.identity;
        // After the rotation is reset, walking forward for 1.6 seconds is expected to give bucket
        // 5, a value that turning alone never produced above.
        Run("hold Vertical", "wait 1.6");
        Assert.Equal("[FMOD] event:/bg/bedroom angDir = 5", Last("[FMOD] event:/bg/bedroom angDir"));
    }

    [Fact]
    public void TheRoomsNarrativeLoopReplaysAfterItsRepetitionTimeWithoutMoving()
    {
        Level();
        // No start has been logged at 17.5 seconds, and one has been logged by 20 seconds, so the
        // repetition time falls between the two.
        Run("wait 17.5");
        Assert.Equal(0, Count("[FMOD] start event:/narrative/bedroom"));
        Run("wait 2.5");
        Assert.Equal(1, Count("[FMOD] start event:/narrative/bedroom"));
    }

    [Fact]
    public void PulseReadsTheRoomClockwiseFromStraightAheadWithTheRoomPaused()
    {
        Level();
        Run("press Pulse", "wait 12");
        var order = new[] { "bus:/All paused", "event:/sfx/pulse pulse = 0", "start event:/sfx/scan/desk", "start event:/names/desk",
            "start event:/sfx/scan/door", "start event:/scan/door", "start event:/sfx/scan/wardrobe", "start event:/scan/wardrobe",
            "event:/sfx/pulse pulse = 1", "bus:/All resumed" };
        // The lower bound is the previous cue's position plus one, so each cue must be logged
        // strictly after the one before it.
        for (int i = 1; i < order.Length; i++)
            Assert.InRange(At("[FMOD] " + order[i]), At("[FMOD] " + order[i - 1]) + 1, int.MaxValue);
        // The first cue has no predecessor, so it is only checked for a non-negative position.
        Assert.True(At("[FMOD] " + order[0]) >= 0);
    }

    [Theory]
    [InlineData("Pulse")]
    [InlineData("C")]
    public void PulseOrDebugCStopsAScan(string key)
    {
        Level();
        // The second press at 3 seconds lands after the desk's name but before the door's
        // narration.
        Run("press Pulse", "wait 3", "press " + key, "wait 2");
        Assert.Contains("[FMOD] start event:/names/desk", Lines);
        Assert.DoesNotContain("[FMOD] start event:/scan/door", Lines);
        Assert.DoesNotContain("Leaving pulse", Lines);
        // Even though the scan is stopped without "Leaving pulse", the last bus line must still
        // show the bus resumed.
        Assert.Equal("[FMOD] bus:/All resumed", Last("[FMOD] bus:/All"));
        Run("press Pulse", "wait 0.1");
        // A second "Entering pulse" shows that a new pulse can start after the interrupted one.
        Assert.Equal(2, Count("Entering pulse"));
    }

    [Fact]
    public void AScanIsRefusedWhileObjectsOfAnUnfinishedOneRemain()
    {
        Level();
        // Blanking the door's sfx makes its pulse info empty, so objects remain unsaid when the
        // next pulse is pressed.
        Get<ScanHelper>("Door scan")._sfx = "";
        Run("press Pulse", "wait 10", "press Pulse", "wait 0.1");
        Assert.Contains("Error: <color=red>Pulse info is empty</color>", Lines);
        Assert.Contains("Error: <color=red>Left pulse without saying all objects</color>", Lines);
        Assert.Contains("Error: Pulse failed, object list not empty", Lines);
    }

    [Fact]
    public void AnEmptyScanNarrationTakesTheObjectsNameEvent()
    {
        Level();
        // The desk's empty narration has been filled with its name event, while the door keeps its
        // own narration.
        Assert.Equal("event:/names/desk", Get<ScanHelper>("Desk scan")._narration);
        Assert.Equal("event:/scan/door", Get<ScanHelper>("Door scan")._narration);
    }

    [Fact]
    public void DebugTNamesTheObjectAheadBetweenThePulseCues()
    {
        Level();
        Run("press T", "wait 7");
        Assert.Contains("Box Desk", Lines);
        Assert.InRange(At("[FMOD] start event:/names/desk"), At("Entering pulse"), At("Leaving pulse"));
    }

    [Fact]
    public void DebugRPlaysTheObjectiveHintWithThePathOrTheErrorCueWithoutOne()
    {
        Level();
        Run("press R", "wait 2.1");
        Assert.Contains("[FMOD] event:/hints/bedroom path = 0", Lines);
        Assert.Contains("[FMOD] start event:/hints/bedroom", Lines);
        // With the hint cleared, pressing R must fall back to the error cue.
        Get<Room>("Bedroom")._objectiveHint = "";
        Run("press R", "wait 0.1");
        Assert.Contains("[FMOD] start event:/sfx/error", Lines);
    }
}
