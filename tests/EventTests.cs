/*
 * Checks each event building block of the demo level and reads the outcome in the level's objects,
 * the printed sound lines or the loaded scene. Most tests load the level through Level, build one
 * EventEffect, EventParameter or EventPrerequisite aimed at a named object, and process or
 * calculate it. Time is then advanced with Run, and two waits bracket a delay so that delayed work
 * is shown landing between them. The last test loads no level: it builds Event, Interaction and
 * Cutscene components on a bare object to check their lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static EventEffect.effectType;
using static EventParameter.calculationType;
using static EventPrerequisite.conditionType;

public class EventTests : Play
{
    /// <summary>
    /// Every effect built here gets _min 1 and _max 3, so the loop and clamp emitter steps below
    /// run over 1 to 3. Each effect is processed at once, before any time passes.
    /// </summary>
    static void Effect(EventEffect.effectType type, string target, string name = null, float value = 0f, float time = 0f, Vector3 position = default) =>
        new EventEffect { _type = type, _object = Find(target), _name = name, _value = value, _min = 1f, _max = 3f, _time = time, _position = position }.Process();

    [Fact]
    public void EachPrerequisiteTypeCountsTowardTheState()
    {
        Level();
        var room = Get<Room>("Bedroom");
        EventPrerequisite Needs(EventPrerequisite.conditionType type, float value = 0f) =>
            new EventPrerequisite { _type = type, _object = Find("Desk"), _value = value };
        room._prerequisites = new List<EventPrerequisite> { Needs(EventPrerequisite.conditionType.DISTANCE, 3.9f), Needs(EventPrerequisite.conditionType.DISTANCE, 4.1f), Needs(EVENT_HAPPENED), Needs(EVENT_NOT_HAPPENED), Needs(TIMER, 1f) };
        // The state is 2 before and after the desk interaction and becomes 3 once more than the
        // timer's one second has passed. At that point meetsRequirements is still false with the
        // five entries in place, and it turns true only when the list is emptied.
        Assert.Equal(2, room.getState());
        InteractWithDesk();
        Assert.Equal(2, room.getState());
        Run("wait 1.1");
        Assert.Equal(3, room.getState());
        Assert.False(room.meetsRequirements());
        room._prerequisites.Clear();
        Assert.True(room.meetsRequirements());
    }

    [Fact]
    public void ParametersCalculateDistanceLoopClampRandomAndCondition()
    {
        Level();
        EventParameter Parameter(EventParameter.calculationType type, float min, float max) =>
            new EventParameter { _type = type, _min = min, _max = max, _object = Find("Desk") };
        // Calls Calculate four times on the same parameter and records _value after each call, so
        // wrap-around and clamping show on the fourth value.
        float[] Steps(EventParameter p) => Enumerable.Range(0, 4).Select(_ => { p.Calculate(); return p._value; }).ToArray();
        // Over 1 to 3 the loop goes back to 1 after 3, while the clamp stays at 3.
        Assert.Equal(new[] { 1f, 2f, 3f, 1f }, Steps(Parameter(INCREMENT_LOOP, 1f, 3f)));
        Assert.Equal(new[] { 1f, 2f, 3f, 3f }, Steps(Parameter(INCREMENT_CLAMP, 1f, 3f)));
        var distance = Parameter(EventParameter.calculationType.DISTANCE, 0f, 3f);
        // The distance is taken against the Player passed in, and the asserted value equals the
        // max of 3.
        distance.Calculate(Find("Player"));
        Assert.Equal(3f, distance._value);
        var random = Parameter(RANDOM, 2f, 5f);
        random.Calculate();
        // The random value must land within 2 to 5, bounds included.
        Assert.InRange(random._value, 2f, 5f);
        // With min 1 and max 0 the result shows which bound is picked: 0, the max, while the
        // Desk's _interactedQnt is 0, and 1, the min, once it is set to 1.
        var condition = Parameter(CONDITION, 1f, 0f);
        condition.Calculate();
        Assert.Equal(0f, condition._value);
        Get<SoundObject>("Desk")._interactedQnt = 1;
        condition.Calculate();
        Assert.Equal(1f, condition._value);
    }

    [Fact]
    public void PositionAndRotationEffectsMoveTheirTarget()
    {
        Level();
        var player = Find("Player");
        // Giving the body a velocity first lets the next assertion show that POSITION_CHANGE also
        // zeroes it, and does not only move the position.
        player.GetComponent<Rigidbody>().velocity = Vector3.one;
        Effect(POSITION_CHANGE, "Player", position: new Vector3(5f, 1f, 5f));
        Assert.Equal(new Vector3(5f, 1f, 5f), player.transform.position);
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        Effect(ROTATION_CHANGE, "Player", position: new Vector3(3f, 0f, 4f));
        Assert.InRange(Vector3.Angle(Vector3.forward, player.transform.forward), 4.9f, 5.1f);
        Effect(POSITION_CHANGE_DELAYED, "Wardrobe", position: new Vector3(-5f, 1f, 0f), time: 1f);
        // The Wardrobe is still exactly at x -3 at 0.9 seconds and at -5 by 1.1 seconds. The
        // delayed move therefore happens as one jump after its one-second time, with no movement
        // before it.
        Run("wait 0.9");
        Assert.Equal(-3f, Find("Wardrobe").transform.position.x);
        Run("wait 0.2");
        Assert.Equal(-5f, Find("Wardrobe").transform.position.x);
    }

    [Fact]
    public void EmitterEffectsStepTheirParameterLaterOrNowAndSwitchTheNeedOfInteraction()
    {
        Level();
        var desk = Get<SoundObject>("Desk");
        // Each step processes a fresh effect on the Desk and reads the named parameter back.
        // Because the values still go 1, 2, 3, the count is kept by the SoundObject, not by the
        // effect.
        float[] Steps(EventEffect.effectType type, string name) =>
            Enumerable.Range(0, 4).Select(_ => { Effect(type, "Desk", name); return desk.getParameter(name); }).ToArray();
        Assert.Equal(new[] { 1f, 2f, 3f, 1f }, Steps(EMITTER_CHANGE_LOOP, "loop"));
        Assert.Equal(new[] { 1f, 2f, 3f, 3f }, Steps(EMITTER_CHANGE_CLAMP, "clamp"));
        // Value 7 with a one-second time: the parameter reads 0 at 0.9 seconds and 7 at 1.1
        // seconds.
        Effect(EMITTER_CHANGE_AFTER_SECONDS, "Desk", "late", 7f, 1f);
        Run("wait 0.9");
        Assert.Equal(0f, desk.getParameter("late"));
        Run("wait 0.2");
        Assert.Equal(7f, desk.getParameter("late"));
        Effect(EMITTER_NO_NEED_INTERACTION, "Desk");
        Assert.False(desk._needInteraction);
        Effect(EMITTER_NEED_INTERACTION, "Desk");
        Assert.True(desk._needInteraction);
    }

    [Fact]
    public void RoomEffectsToggleActivateAndDeactivateTheirTarget()
    {
        Level();
        var door = Find("Door");
        Effect(DEACTIVATE_ROOM, "Door");
        Assert.False(door.activeSelf);
        Effect(ACTIVATE_ROOM, "Door");
        Assert.True(door.activeSelf);
        // Reactivating the Door prints its creation line again, making two such lines by this
        // point.
        Assert.Equal(2, Count("Door creating instance: OK"));
        Effect(TOOGLE_ROOM, "Door");
        Assert.False(door.activeSelf);
        Effect(TOOGLE_ROOM, "Door");
        Assert.True(door.activeSelf);
        // The twin's _event is set while it is inactive and only then activated, so its
        // SoundObject has the desk's event path before it is enabled.
        var twin = new GameObject("Twin");
        twin.SetActive(false);
        twin.AddComponent<SoundObject>()._event = "event:/objects/desk";
        twin.SetActive(true);
        Get<SoundObject>("Desk").PlaySound();
        // Counting stops before and after ignores any earlier stop lines. Deactivating the Twin,
        // which shares the Desk's event path, adds exactly one.
        int stops = Count("[FMOD] stop event:/objects/desk");
        Effect(DEACTIVATE_ROOM, "Twin");
        Assert.Equal(stops + 1, Count("[FMOD] stop event:/objects/desk"));
    }

    [Fact]
    public void PathMuteAndResetEffectsSteerTheRoomGuidance()
    {
        Level();
        Effect(INCREMENT_PATH, "Player");
        Run("wait 2");
        // Two seconds after INCREMENT_PATH, the room's goal line names the Door.
        Assert.Contains("Room Goal: Door(1)", Lines);
        Effect(MUTE_BG, "Desk");
        // MUTE_BG logs its yellow marker, and the very next line is the stop of the bedroom
        // background.
        Assert.Equal("[FMOD] stop event:/bg/bedroom", Lines[At("<color=yellow>Stop bg</color>") + 1]);
        Effect(RESET_ROOM, "Player");
        // After RESET_ROOM no new bedroom background starts in the next three seconds, and
        // fourteen more seconds pass with no line containing Exception.
        int started = Count("Started new bg event:/bg/bedroom");
        Run("wait 3");
        Assert.Equal(started, Count("Started new bg event:/bg/bedroom"));
        Run("wait 14");
        Assert.DoesNotContain(Lines, l => l.Contains("Exception"));
    }

    [Fact]
    public void KillGameQuitsAfterItsDelayAndTheThanksCue()
    {
        Level();
        // With value 1, the kill line and the thanks cue are out by 1.1 seconds, but quitting only
        // comes within the next five seconds.
        Effect(KILL_GAME, "GameController", value: 1f);
        Run("wait 1.1");
        Assert.Contains("Killed the game", Lines);
        Assert.Contains("[FMOD] start event:/sfx/interface/thanks", Lines);
        Assert.False(Application.isQuitting);
        Run("wait 5");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void ChangeLevelLoadsItsSceneAfterItsTime()
    {
        Level();
        Effect(CHANGE_LEVEL_AFTER_SECONDS, "GameController", "Tutorial", time: 1f);
        // The load falls between 0.9 and 1.1 seconds after the effect, matching its one-second
        // time.
        Run("wait 0.9");
        Assert.DoesNotContain("Scene Tutorial", Lines);
        Run("wait 0.2");
        Assert.Contains("Scene Tutorial", Lines);
    }

    [Fact]
    public void EventListsStayIndexAlignedAndADisabledCutsceneKeepsThem()
    {
        var events = new GameObject("Events");
        var plain = events.AddComponent<Event>();
        var interaction = events.AddComponent<Interaction>();
        var cutscene = events.AddComponent<Cutscene>();
        foreach (var e in new[] { plain, interaction, cutscene })
        {
            // Each Add grows the prerequisite list together with the parameter or effect list, and
            // Remove(0) drops index 0 from each.
            e.Add();
            e.Add();
            // The second entries are marked, with 7 here and the name kept below, so the survivors
            // of Remove(0) show that index 1 moved down in every list together.
            e._prerequisites[1]._value = 7f;
        }
        interaction._params[1]._name = "kept";
        cutscene._effects[1]._name = "kept";
        foreach (var e in new[] { plain, interaction, cutscene }) e.Remove(0);
        Assert.All(new[] { plain, interaction, cutscene }, e => Assert.Equal(7f, e._prerequisites.Single()._value));
        Assert.Equal("kept", interaction._params.Single()._name);
        Assert.Equal("kept", cutscene._effects.Single()._name);
        interaction._event = "event:/interaction";
        plain.Print();
        interaction.Print();
        cutscene.Print();
        // Plain prints one line, the prerequisite's value and type. Interaction prints its
        // parameter and then its event. The Cutscene's first line is its effect, with the position
        // in Vector3's two-decimal invariant form.
        Assert.Equal(new[] { "7|DISTANCE", "kept|0|0|0|DISTANCE", "event:/interaction", "kept|0|(0.00, 0.00, 0.00)|POSITION_CHANGE" }, Lines[..4]);
        cutscene._event = cutscene._hint = "event:/cutscene";
        // Turning the object off and on leaves the cutscene's single entries, and its event and
        // hint, as they were.
        events.SetActive(false);
        events.SetActive(true);
        Assert.Single(cutscene._prerequisites);
        Assert.Single(cutscene._effects);
        Assert.Equal(("event:/cutscene", "event:/cutscene"), (cutscene._event, cutscene._hint));
    }
}
