/*
 * Tests the start flow: a full player run checks that the splash moves on to the login screen of
 * the main menu, and in-process tests build a splash and a start sequencer by hand through Set,
 * then step frames to check a skip in the first frame and an empty sequencer slot.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class StartTests
{
    [Fact]
    public void J1_TheSplashGoesOnToTheLoginScreenWhenItsAnimationEnds()
    {
        using PlayerRun p = new PlayerRun();
        Assert.Contains("== splash ==", p.Screen);
        p.Expect("wait 1", "== splash ==");
        p.Expect("wait 2", "Iniciar sesión");
        Assert.Contains("== mainmenu ==", p.Screen);
    }
}

/// <summary>What a run cannot reach: a skip in the splash's first frame, a scene's sequencer with an empty slot.</summary>
[Collection("in-process")]
public class StartRuleTests
{
    [Fact]
    public void J1_ASkipInTheSplashsFirstFrameLoadsTheNextScene()
    {
        InProcess.Up();
        GameObject g = new GameObject("Splash");
        SplashScreen tSplash = g.AddComponent<SplashScreen>().Set("_animator", g.AddComponent<Animator>()).Set("_mainScene", 0);
        Engine.RunFrame();
        tSplash.Skip();
        Engine.RunFrames(4);
        // A destroyed Unity object compares equal to null, so this holds once the loaded scene has
        // removed the splash.
        Assert.True(tSplash == null);
    }

    [Fact]
    public void AnEmptySlotOfTheStartSequencerIsPassedOver()
    {
        InProcess.Up();
        GameObject g = new GameObject("Sequencer"), tObj = new GameObject("Obj");
        // Kept inactive until its fields are set, so the sequencer starts up with the filled slots
        // and event.
        g.SetActive(false);
        bool tLoaded = false;
        UnityEvent tOnLoad = new UnityEvent();
        tOnLoad.AddListener(() => tLoaded = true);
        g.AddComponent<StartSequencer>().Set("_objects", new[] { null, tObj }).Set("_onLoad", tOnLoad);
        g.SetActive(true);
        Engine.RunFrames(6);
        Assert.True(tLoaded && tObj.activeSelf);
        // Destroyed so they do not carry over into later tests of the shared in-process
        // collection.
        Object.Destroy(g);
        Object.Destroy(tObj);
    }
}
