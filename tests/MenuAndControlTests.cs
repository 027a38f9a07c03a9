/*
 * Loads the menu or a level, feeds key presses through Run and checks scene loads, save data,
 * quitting, pausing, the camera and the on-screen displays. Results are read from the printed
 * lines and the engine objects' state. Timing matters throughout: menu keys count only from 18
 * seconds after the menu starts, and quitting comes five seconds after Cancel.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuAndControlTests : Play
{
    [Theory]
    [InlineData("W", "Casa")]
    [InlineData("O", "Tutorial")]
    [InlineData("P", "Level3")]
    public void MenuLoadsTheChoiceAfterWArmsIt(string key, string scene)
    {
        SceneManager.LoadScene(0);
        // W at 18.5 seconds, past the 18 seconds in which the menu ignores keys, arms the choice
        // by setting interface to 1. The choice key then loads its scene exactly once.
        Run("wait 18.5", "press W", "wait 0.1");
        Assert.Contains("[FMOD] event:/sfx/interface/interface interface = 1", Lines);
        Run("press " + key, "wait 0.1");
        Assert.Equal(1, Count("Scene " + scene));
    }

    [Fact]
    public void MenuKeysCountOnly18SecondsAfterStartAndAChoiceFallsBack18SecondsLater()
    {
        SceneManager.LoadScene(0);
        // The W at 1 second is ignored, so only the one at 18.5 seconds starts the interface cue
        // and logs its press.
        Run("wait 1", "press W", "wait 17.5", "press W", "wait 1");
        Assert.Equal(1, Count("[FMOD] start event:/sfx/interface/interface"));
        Assert.Equal(1, Count("W Key Pressed"));
        // Eighteen seconds after the accepted W, the interface parameter's last value is back to
        // 0.
        Run("wait 18");
        Assert.Equal("[FMOD] event:/sfx/interface/interface interface = 0", Last("[FMOD] event:/sfx/interface/interface interface"));
    }

    [Theory]
    [InlineData("Pulse", "Casa")]
    [InlineData("E", "Tutorial")]
    public void MenuPulseAndELoadALevelAtOnce(string key, string scene)
    {
        SceneManager.LoadScene(0);
        // Pulse and E need no arming and work 0.1 seconds after the menu starts.
        Run("wait 0.1", "press " + key, "wait 0.1");
        Assert.Contains("Scene " + scene, Lines);
    }

    [Theory]
    [InlineData("Intro")]
    [InlineData("Casa")]
    public void CancelPlaysTheThanksCueAndQuitsFiveSecondsLater(string scene)
    {
        SceneManager.LoadScene(scene);
        // Cancel at 0.1 seconds: 4.9 seconds later the thanks cue has started but the game has not
        // quit; by 5.1 seconds it has.
        Run("wait 0.1", "press Cancel", "wait 4.9");
        Assert.Contains("[FMOD] start event:/sfx/interface/thanks", Lines);
        Assert.False(Application.isQuitting);
        Run("wait 0.2");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void EnteringALevelSavesStageOneAndTheNextMenuLoadsIt()
    {
        SceneManager.LoadScene(0);
        Run("wait 0.1");
        // A fresh game starts with an empty stage. Entering a level with Pulse writes stage 1 as
        // JSON to savegame.tz in the data folder.
        Assert.Equal("", Game.current.stage);
        Run("press Pulse", "wait 0.1");
        Assert.Equal("{\"stage\":\"1\"}", File.ReadAllText(Path.Combine(Application.persistentDataPath, "savegame.tz")));
        // Clearing Game.current makes the next menu read the file back, print the stage and take
        // it as current.
        Game.current = null;
        SceneManager.LoadScene(0);
        Run("wait 0.1");
        Assert.Contains("1", Lines);
        Assert.Equal("1", Game.current.stage);
    }

    [Fact]
    public void CameraFollowsThePlayerAtHeightTen()
    {
        Level();
        Find("Player").transform.position = new Vector3(2f, 1f, 3f);
        Run("wait 0.02");
        // One 0.02-second frame is enough for the camera to match the player's x and z at height
        // 10.
        Assert.Equal(new Vector3(2f, 10f, 3f), Camera.main.transform.position);
    }

    [Fact]
    public void SubmitPausesBeforeAnyScanAndResumes()
    {
        Level();
        // The first Submit sets the time scale to 0 and pauses the master bus and the intro
        // cutscene event. The second restores 1 and resumes the bus.
        Run("press Submit", "wait 0.1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[FMOD] bus:/All paused", Lines);
        Assert.Contains("[FMOD] pause event:/cutscenes/intro", Lines);
        Run("press Submit", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("[FMOD] bus:/All resumed", Lines);
    }

    [Fact]
    public void DebugOSwitchesTheCameraMaskAndReturnGoesBackToTheMenu()
    {
        Level();
        Run("press O", "wait 0.1");
        // O switches the camera's culling mask to 1793 and back to 32; Return then loads the Intro
        // menu scene.
        Assert.Equal(1793, Camera.main.cullingMask);
        Run("press O", "wait 0.1");
        Assert.Equal(32, Camera.main.cullingMask);
        Run("press Return", "wait 0.1");
        Assert.Contains("Scene Intro", Lines);
    }

    [Fact]
    public void FpsDisplayShowsTheSmoothedFrameTime()
    {
        Level();
        Run("wait 10");
        // After ten seconds the label shows 20.0 ms a frame, and 1000 ms divided by 20 gives the
        // 50 fps.
        Assert.Equal("20.0 ms (50 fps)", GUI.lastLabel);
    }

    [Fact]
    public void SpectrumDisplayAddsAHammingFftTwiceTheScreenWidthAtTheTailOfTheMaster()
    {
        Level();
        FMODUnity.RuntimeManager.LowlevelSystem.getMasterChannelGroup(out var master);
        // The FFT is the last DSP on the master channel group, with a window twice the screen
        // width.
        var dsp = master.dsps[^1];
        Assert.Equal((int)FMOD.DSP_FFT_WINDOW.HAMMING, dsp.intParameters[(int)FMOD.DSP_FFT.WINDOWTYPE]);
        Assert.Equal(2 * Screen.width, dsp.intParameters[(int)FMOD.DSP_FFT.WINDOWSIZE]);
        var line = Get<LineRenderer>("Spectrum");
        Assert.Equal((0.1f, 0.1f), (line.startWidth, line.endWidth));
        int channels = 0;
        var state = new FMOD.DSP_STATE();
        // Calling the read callback with 2 input channels sets the output channel count to 2.
        dsp.description.read(ref state, System.IntPtr.Zero, System.IntPtr.Zero, 512, 2, ref channels);
        Assert.Equal(2, channels);
        // Leaving for the menu with Return removes the DSP, leaving the master group with none.
        Run("press Return", "wait 0.1");
        Assert.Empty(master.dsps);
    }
}
