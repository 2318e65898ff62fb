/*
 * Drives the example scene through Showcase.Execute, as a user would at the console. Each test
 * builds a fresh scene with Start, points the camera and controller with "look", presses buttons
 * and waits. It then reads the GameManager's FSM state, which objects are active, and GeneralData.
 * Click packs a look, a mouse0 press and release, and half a second of frames into one call.
 */
using System;
using System.IO;
using Calrano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs, through the scene that the example builds and the commands it takes.
/// </summary>
public class ShowcaseTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own unused prefs file and no
    /// stored language.
    /// </summary>
    public ShowcaseTests()
    {
        // every test is a first run
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    }

    static Showcase Start(InputModality input = InputModality.Mouse, string firstCommand = "wait 0.5")
    {
        // Clears the objects and pending messages an earlier test left before the scene is built;
        // the default first command, "wait 0.5", runs 31 frames.
        Host.Clear();
        EntityDB.RemoveMessage(EntityMessage.ENTITYDB_EraseAllMessages);
        Showcase showcase = new Showcase(input);
        Run(showcase, firstCommand);
        return showcase;
    }

    static void Run(Showcase showcase, params string[] commands)
    {
        foreach (string command in commands)
            Assert.True(showcase.Execute(command), command);
    }

    static void Click(Showcase showcase, string button)
    {
        // Four commands make 1 + 1 + 1 + 31 frames in all.
        Run(showcase, "look " + button, "press mouse0", "release mouse0", "wait 0.5");
    }

    static EntityState State(Showcase showcase)
    {
        return showcase.m_gameManager.GetFSMState(EntityState._GAMEMANAGER_State);
    }

    static bool Active(Showcase showcase, string name)
    {
        // A name that no object has makes this throw rather than return false.
        return showcase.Find(name).activeInHierarchy;
    }

    [Fact]
    public void StartUpShowsTheMainMenuFacingTheCameraWithTheChosenDevice()
    {
        // The first command looks at btnInnovative before any waiting, so the very first frame
        // already sees the camera at yaw 30.
        Showcase showcase = Start(InputModality.Gaze_Time, "look btnInnovative");
        Run(showcase, "wait 0.5");

        Assert.Equal(EntityState.GAMEMANAGER_MainMenu, State(showcase));
        Assert.True(Active(showcase, "MainMenu") && Active(showcase, "Flags") && Active(showcase, "Back"));
        Assert.False(Active(showcase, "IndoorMenu") || Active(showcase, "Indoor"));
        // The Limbo background is expected at the camera's starting yaw of 30 degrees, to two
        // decimal places.
        Assert.Equal(30f, showcase.Find("Limbo").transform.localEulerAngles.y, 2);
        // Choosing Gaze_Time enables the gaze input and leaves the mouse and controller inputs
        // disabled.
        Assert.True(showcase.Find("GazeTimeInput").GetComponent<GazeTimeInput>().m_bEnabled);
        Assert.False(showcase.Find("MouseInput").GetComponent<MouseInput>().m_bEnabled);
        Assert.False(showcase.Find("GearVRcontrollerInput").GetComponent<GearVRcontrollerInput>().m_bEnabled);
        // With a fresh prefs file the language is "it", and the build is Cardboard since the
        // device is not GearVR.
        Assert.Equal("it", GeneralData.language);
        Assert.Equal(BuildModality.Cardboard, GeneralData.buildModality);
    }

    [Fact]
    public void MouseClickOnIndoorThenBackReturnsToTheMainMenu()
    {
        Showcase showcase = Start();
        Click(showcase, "btnIndoor");
        Assert.Equal(EntityState.GAMEMANAGER_Indoor, State(showcase));
        Assert.True(Active(showcase, "Indoor") && Active(showcase, "IndoorMenu"));
        Assert.False(Active(showcase, "MainMenu"));

        Click(showcase, "btnBack");
        Assert.Equal(EntityState.GAMEMANAGER_MainMenu, State(showcase));
        Assert.True(Active(showcase, "MainMenu"));
        Assert.False(Active(showcase, "Indoor") || Active(showcase, "IndoorMenu"));
    }

    [Fact]
    public void OutdoorShowsItsBackground()
    {
        Showcase showcase = Start();
        Click(showcase, "btnOutdoor");
        Assert.Equal(EntityState.GAMEMANAGER_Outdoor, State(showcase));
        Assert.True(Active(showcase, "Outdoor") && Active(showcase, "Back"));
        Assert.False(Active(showcase, "MainMenu"));
    }

    [Fact]
    public void InnovativeHidesTheDetailsAndADetButtonShowsItsDetailAlone()
    {
        Showcase showcase = Start();
        Click(showcase, "btnInnovative");
        Assert.Equal(EntityState.GAMEMANAGER_Innovative, State(showcase));
        // Entering Innovative leaves both details hidden.
        Assert.False(Active(showcase, "Door") || Active(showcase, "Window"));

        // Window is turned on by hand so the check below shows that detDoor hides the other
        // details.
        showcase.Find("Window").SetActive(true);
        Click(showcase, "detDoor");
        Assert.True(Active(showcase, "Door"));
        Assert.False(Active(showcase, "Window"));
    }

    [Fact]
    public void AnItemIsShownAndBackReturnsToTheSceneItWasOpenedFrom()
    {
        Showcase showcase = Start();
        Click(showcase, "btnIndoor");
        Click(showcase, "Armchair");
        Assert.Equal(EntityState.GAMEMANAGER_Displaying, State(showcase));
        Assert.True(Active(showcase, "ArmchairModel"));
        Assert.False(Active(showcase, "Indoor") || Active(showcase, "Flags"));

        Click(showcase, "btnBack");
        // Back from Displaying returns to the scene the item was opened from, Indoor, not to the
        // main menu.
        Assert.Equal(EntityState.GAMEMANAGER_Indoor, State(showcase));
        Assert.False(Active(showcase, "ArmchairModel"));
        Assert.True(Active(showcase, "Indoor") && Active(showcase, "Flags"));
    }

    [Fact]
    public void TheLanguageChosenIsKeptForTheNextStart()
    {
        // Both Starts in this test share this instance's prefs file, so the second Start reads the
        // language the first one saved.
        Click(Start(), "en");
        Assert.Equal("en", GeneralData.language);
        Assert.StartsWith("en-", GeneralData.languageAndRegion);

        Start();
        Assert.Equal("en", GeneralData.language);
        Assert.StartsWith("en-", GeneralData.languageAndRegion);
    }

    [Fact]
    public void GazeClicksOnceAfterTheDelayAndTheFill()
    {
        Showcase showcase = Start(InputModality.Gaze_Time);
        // "look en" and "wait 1" run 62 frames, about 1.03 s. The flag is not clicked yet, and the
        // timer is only partly filled.
        Run(showcase, "look en", "wait 1");
        Assert.Equal("it", GeneralData.language);
        float fill = showcase.Find("GazeTimer").GetComponent<Image>().fillAmount;
        Assert.True(fill > 0.3f && fill < 0.7f, fill.ToString());

        // 37 more frames pass the delay and click "en".
        Run(showcase, "wait 0.6");
        Assert.Equal("en", GeneralData.language);

        // The language is set back by hand, and two more seconds staring at the same flag click
        // nothing.
        GeneralData.language = "it";
        Run(showcase, "wait 2");
        Assert.Equal("it", GeneralData.language);
    }

    [Fact]
    public void EscapeAndTheQuitMessageAskToQuit()
    {
        Showcase showcase = Start();
        // The frame that "key escape" runs is the one that sees the release.
        Run(showcase, "key escape");
        Assert.True(Application.isQuitRequested);

        Start();
        // A new Start no longer reports the earlier quit request.
        Assert.False(Application.isQuitRequested);
        // The Quit message takes effect with no frame run.
        EntityDB.SendMessage(EntityType.GameManager, string.Empty, EntityMessage.GENERIC_Quit);
        Assert.True(Application.isQuitRequested);
    }

    [Fact]
    public void ThePlayAreaTurnsOnlyOnceTheCameraTurnsPastTwentyDegrees()
    {
        Showcase showcase = Start();
        Transform playArea = showcase.Find("PlayArea").transform;
        // yaw 345 is 15 degrees to the left, within the tolerance
        Run(showcase, "look it", "wait 1");
        // After a second of looking 15 degrees away, the play area has not moved at all.
        Assert.Equal(0f, playArea.localEulerAngles.y);

        Run(showcase, "look btnInnovative", "wait 2");
        // btnInnovative at yaw 30 is past the tolerance, and two seconds bring the play area to
        // between 28 and 30 degrees.
        Assert.InRange(playArea.localEulerAngles.y, 28f, 30f);
    }

    [Fact]
    public void InputManagerTakesDoubleTouchesAndCoolsDownBetweenTouch2AndTouch3()
    {
        Showcase showcase = Start();
        // the first press on a new target only marks it
        Run(showcase, "look it", "press mouse0", "release mouse0", "press mouse0");
        // Press, release and press on "it" is not yet a double touch; one more release and press
        // is.
        Assert.False(InputManager.m_doubleTouch);
        Run(showcase, "release mouse0", "press mouse0");
        Assert.True(InputManager.m_doubleTouch);

        Run(showcase, "press mouse1", "release mouse1", "press mouse1");
        // On the same target, press, release and press with mouse1 are enough for the second kind
        // of double touch.
        Assert.True(InputManager.m_doubleTouch2);
        // Sent right after the touch2, these touches fall inside the cooldown and make no third
        // double touch.
        Touch3(true, false, true);
        Assert.False(InputManager.m_doubleTouch3);

        Run(showcase, "wait 0.5");
        // Half a second later, a similar sequence does make one.
        Touch3(false, true, false, true);
        Assert.True(InputManager.m_doubleTouch3);
    }

    static void Touch3(params bool[] touches)
    {
        foreach (bool touch in touches)
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch3, touch);
    }

    [Fact]
    public void MyButtonPlaysTheClickSoundAndReachesItsEntity()
    {
        Showcase showcase = Start();
        // The button is made outside the scene and wired by hand to a Probe, so its callback can
        // be checked alone.
        MyButton button = new GameObject("button").AddComponent<MyButton>();
        button.m_entityToNotify = Probe.Make("probe");

        button.Callback_Down();
        // One call plays the InputManager's click sound once and sends UI_Click at once, with no
        // frame in between.
        Assert.Equal(1, showcase.Find("InputManager").GetComponent<InputManager>().m_sndClick.playCount);
        Assert.Equal(new[] { EntityMessage.UI_Click }, ((Probe)button.m_entityToNotify).m_received);
    }

    [Fact]
    public void UImanagerFadeOutEndsWithThePanelInactive()
    {
        Showcase showcase = Start();
        CanvasGroup flags = showcase.Find("Flags").GetComponent<CanvasGroup>();
        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Hide, UIobjectID.Flags);
        // After 7 frames, about 0.12 s, Flags is still active with a partial alpha.
        Run(showcase, "wait 0.1");
        Assert.True(flags.gameObject.activeSelf);
        Assert.InRange(flags.alpha, 0.1f, 0.9f);

        // 13 more frames end the fade: alpha is exactly 0 and the panel is inactive.
        Run(showcase, "wait 0.2");
        Assert.False(flags.gameObject.activeSelf);
        Assert.Equal(0f, flags.alpha);
    }

    [Fact]
    public void TheGearVRControllerPointsAndClicksOnlyWhileConnected()
    {
        Showcase showcase = Start(InputModality.GearVR_Controller);
        // With the GearVR device the trigger does the clicking, and the build modality is GearVR.
        Run(showcase, "look btnOutdoor", "press trigger", "release trigger", "wait 0.5");
        Assert.Equal(EntityState.GAMEMANAGER_Outdoor, State(showcase));
        Assert.Equal(BuildModality.GearVR, GeneralData.buildModality);

        // With the controller disconnected, the controller root is hidden and the trigger no
        // longer clicks btnBack.
        OVRInput.connectedController = OVRInput.Controller.None;
        Run(showcase, "look btnBack", "press trigger", "release trigger", "wait 0.5");
        Assert.False(Active(showcase, "ControllerRoot"));
        Assert.Equal(EntityState.GAMEMANAGER_Outdoor, State(showcase));
    }
}
