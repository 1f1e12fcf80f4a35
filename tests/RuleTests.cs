/*
 * Tests core game rules through the GameTest base: how the state machine enters, exits, uninits
 * and caches its states, how input edges last one frame and stop while the music is paused, that
 * raising an event with no subscriber is harmless, and the order of the background cycle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Counting puts every instance that gets Init into a static list and counts its Enter, Exit
    /// and Uninit calls, so a test can tell how many objects the machine built and which hooks ran.
    /// </summary>
    private class Counting : StateBase
    {
        /// <summary>
        /// This list is static and outlives a test, so the test clears it before reading it.
        /// </summary>
        public static List<Counting> made = new List<Counting>();
        public int enters;
        public int exits;
        public int uninits;

        public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
        {
            base.Init(owner, stateMachine);
            made.Add(this);
        }

        public override void Enter()
        {
            enters++;
        }

        public override void Exit()
        {
            exits++;
        }

        public override void Uninit()
        {
            uninits++;
        }
    }

    private class Other : StateBase
    {
    }

    [Fact]
    public void TheStateMachineExitsAndEntersOnEveryChangeAndCachesOneStatePerId()
    {
        Counting.made.Clear();
        MyStateMachine machine = new MyStateMachine();
        machine.Init(null, null);
        // Trace: the first change enters (1,0). Repeating id 1 exits and re-enters the same object
        // (2,1). Asking for Other under id 1 still gets the cached Counting, because the cache is
        // keyed by id and not by type (3,2).
        machine.ChangeState<Counting>(1);
        machine.ChangeState<Counting>(1);
        machine.ChangeState<Other>(1);
        Counting state = Assert.Single(Counting.made);
        Assert.Equal((3, 2), (state.enters, state.exits));

        // Switching to id 2 exits Counting a third time. Stop then uninits it once, adds no exit,
        // and leaves currentStateType at -1.
        machine.ChangeState<Other>(2);
        Assert.Equal(2, machine.currentStateType);
        machine.Stop();
        Assert.Equal((3, 1, -1), (state.exits, state.uninits, machine.currentStateType));
        // After Stop the cache is empty, so id 1 builds a second Counting.
        machine.ChangeState<Counting>(1);
        Assert.Equal(2, Counting.made.Count);
    }

    [Fact]
    public void InputEdgesHoldOneFrameAndNoneWhileTheMusicIsPaused()
    {
        StartGame();
        // A press shows as key-down in the same frame and is gone after one step.
        AutoInputManager.SetButtonState("J", true);
        Assert.True(AutoInputManager.GetKeyDown("J"));
        Engine.Step(Frame);
        Assert.False(AutoInputManager.GetKeyDown("J"));
        AutoInputManager.SetButtonState("J", false);
        Assert.True(AutoInputManager.GetKeyUp("J"));
        // A release followed by a press within one frame leaves no key-up once the frame is
        // stepped.
        AutoInputManager.SetButtonState("J", true);
        Assert.True(AutoInputManager.GetKeyDown("J"));
        Engine.Step(Frame);
        Assert.False(AutoInputManager.GetKeyUp("J"));

        AutoInputManager.SetButtonState("J", false);
        // With the BGM paused, a release reports no key-up.
        AudioManager.audioBGM.Pause();
        Assert.False(AutoInputManager.GetKeyUp("J"));
        Engine.Step(Frame);
    }

    [Fact]
    public void AnEventWithNoSubscriberDoesNothing()
    {
        // Passes only if RaiseEvent throws nothing with no listener attached.
        ScriptableObject.CreateInstance<VoidEventSO>().RaiseEvent();
    }

    [Fact]
    public void BackgroundsCycleThroughSetsTwoThreeFourAndBack()
    {
        Load();
        BackGroundManager background = Find<BackGroundManager>();
        List<string> tiles = new List<string>();
        List<Color> colors = new List<Color>();
        // Four replacements from a fresh load give front2, front3, front4, front2, so the cycle
        // never returns to set 1, and the ground colour follows color1 to color3 in step.
        for (int i = 0; i < 4; i++)
        {
            background.ReplaceBackground();
            tiles.Add(background.frontTileMap.GetTile(new Vector3Int(0, 0, 0)).name);
            colors.Add(background.groundTileMap.color);
        }
        Assert.Equal(new[] { "front2", "front3", "front4", "front2" }, tiles);
        Assert.Equal(new[] { background.color1, background.color2, background.color3, background.color1 }, colors);
    }
}
