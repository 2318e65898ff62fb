// Plays the Unity host's part: builds the scene that the scripts expect and runs frames on the
// commands typed on standard input.
using System;
using System.Globalization;
using System.Linq;
using Calrano;
using UnityEngine;
using UnityEngine.UI;

public class Showcase
{
    /// <summary>
    /// Every frame the host runs uses this step. So "wait 0.5" runs Math.Round(0.5 / FrameLength) =
    /// 30 frames, plus the one frame that each accepted command runs.
    /// </summary>
    public const float      FrameLength = 1f / 60f;
    /// <summary>
    /// Main prints this after any line that Execute rejects.
    /// </summary>
    public const string     Usage = "commands: look NAME | mouse X Y | press B | release B (B: mouse0 mouse1 trigger touchpad back) | key escape | wait SECONDS | show";

    /// <summary>
    /// The "show" command and the tests read the GameManager's FSM state through this field.
    /// </summary>
    public GameManager      m_gameManager;
    /// <summary>
    /// "look" turns both the camera and the controller, so every input device points at the same
    /// target.
    /// </summary>
    public Transform        m_camera;
    public Transform        m_controller;

    public static void Main(string[] args)
    {
        InputModality input;
        // No arguments give "Mouse", and exactly "--input NAME" gives NAME. Any other argument
        // list gives "", which reaches default and prints the usage. For example, "--input GearVR"
        // selects GearVR_Controller.
        switch ((args.Length == 2 && args[0] == "--input") ? args[1] : (args.Length == 0 ? "Mouse" : ""))
        {
            case "Mouse":       input = InputModality.Mouse; break;
            case "Gaze_Time":   input = InputModality.Gaze_Time; break;
            case "GearVR":      input = InputModality.GearVR_Controller; break;
            default:
                Console.WriteLine("usage: example [--input Mouse|Gaze_Time|GearVR]");
                return;
        }

        Showcase showcase = new Showcase(input);
        // One frame runs before any command is read, so the scene has started even when standard
        // input is empty.
        Host.RunFrame(FrameLength);
        string line;
        // The quit request is checked before each read, so a command that asks to quit ends the
        // loop without another line being read; end of input ends it too.
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null)
        {
            // A rejected line runs no frame.
            if (!showcase.Execute(line))
                Console.WriteLine(Usage);
        }
    }

    /// <summary>
    /// Builds the scene in the order of a scene's script execution order: EntityDB first,
    /// GameManager last. Its Start runs with the first frame.
    /// </summary>
    public Showcase(InputModality input)
    {
        Add("EntityDB").AddComponent<EntityDB>();

        Camera camera = Add("MainCamera").AddComponent<Camera>();
        m_camera = camera.transform;
        // Puts the mouse at the centre of the camera's pixel area, so a mouse ray starts out
        // pointing where the camera looks.
        Input.mousePosition = new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, 0f);
        Add("PlayArea").AddComponent<CameraFollower>();

        InputManager inputManager = Add("InputManager").AddComponent<InputManager>();
        inputManager.m_ray = Add("Ray").transform;
        inputManager.m_mainCamera = m_camera;
        // All six sounds are separate AudioSource components on the InputManager's own object; the
        // tests read m_sndClick.playCount.
        inputManager.m_sndClick = inputManager.gameObject.AddComponent<AudioSource>();
        inputManager.m_sndClick2 = inputManager.gameObject.AddComponent<AudioSource>();
        inputManager.m_sndDoubleClick2 = inputManager.gameObject.AddComponent<AudioSource>();
        inputManager.m_sndDrag = inputManager.gameObject.AddComponent<AudioSource>();
        inputManager.m_sndDrop = inputManager.gameObject.AddComponent<AudioSource>();
        inputManager.m_sndSwipe = inputManager.gameObject.AddComponent<AudioSource>();
        // The same modality goes to both the GearVR and the Cardboard field, so whichever build
        // modality GameManager picks sees the chosen device.
        inputManager.m_GearVRInputModality = input;
        inputManager.m_CardboardInputModality = input;

        inputManager.m_mouseInput = Add("MouseInput").AddComponent<MouseInput>();

        GazeTimeInput gaze = inputManager.m_gazeTimeInput = Add("GazeTimeInput").AddComponent<GazeTimeInput>();
        gaze.m_mainCamera = m_camera;
        gaze.m_cnvReticle = Add("GazeReticle").AddComponent<Canvas>();
        // The timer Image is a child of the gaze reticle canvas; the tests read its fillAmount to
        // follow the gaze delay.
        gaze.m_VRreticleTimer = Add("GazeTimer", gaze.m_cnvReticle.gameObject).AddComponent<Image>().transform;

        GearVRcontrollerInput gearVR = inputManager.m_gearVRcontrollerInput = Add("GearVRcontrollerInput").AddComponent<GearVRcontrollerInput>();
        gearVR.m_mainCamera = m_camera;
        gearVR.m_controllerRoot = Add("ControllerRoot").transform;
        m_controller = gearVR.m_controller = Add("Controller", gearVR.m_controllerRoot.gameObject).transform;
        // Places the controller below, right of and ahead of its root, so its ray starts away from
        // the camera's.
        m_controller.position = new Vector3(0.2f, -0.3f, 0.3f);
        gearVR.m_cnvReticle = Add("ControllerReticle").AddComponent<Canvas>();
        gearVR.m_reticle = Add("Reticle", gearVR.m_cnvReticle.gameObject).transform;

        // i pannelli, nell'ordine di UIobjectID, partono spenti
        UImanager uiManager = Add("UImanager").AddComponent<UImanager>();
        // The panels are made before the buttons because Button parents each button through Find,
        // which would otherwise find nothing. UImanager indexes these panels by (int)UIobjectID,
        // so this order of names must match that enum.
        uiManager.m_UIobjects = new[] { "MainMenu", "IndoorMenu", "Flags", "Back" }.Select(Panel).ToArray();
        Button("btnIndoor", "MainMenu", -30f, 0f);
        Button("btnOutdoor", "MainMenu", 0f, 0f);
        // btnInnovative sits at yaw 30, the angle the tests expect of the background after looking
        // at it.
        Button("btnInnovative", "MainMenu", 30f, 0f);
        // Positive pitch lowers a button (see Button), so the flags sit below the main menu and
        // btnBack sits above it.
        Button("it", "Flags", -15f, 25f);
        Button("en", "Flags", 15f, 25f);
        Button("btnBack", "Back", 0f, -25f);
        Button("Armchair", "IndoorMenu", 60f, 0f);
        // Two objects are named Armchair: the button above and this Displayer. The Displayer's
        // model child starts inactive until the Displayer turns its children on.
        Add("ArmchairModel", Add("Armchair").AddComponent<Displayer>().gameObject).SetActive(false);

        GameObject innovative = Add("Innovative");
        GameObject details = Add("Details", innovative);
        Add("Door", details);
        Add("Window", details);
        // These buttons hang under the Innovative background, not under a UImanager panel, and sit
        // to the left at yaw -60 and -90.
        Button("detDoor", "Innovative", -60f, 0f);
        Button("detWindow", "Innovative", -90f, 0f);

        m_gameManager = Add("GameManager").AddComponent<GameManager>();
        // The GearVR device gives the GearVR build with a connected right remote; Mouse and
        // Gaze_Time give Cardboard with no controller.
        m_gameManager.m_buildModality = (input == InputModality.GearVR_Controller) ? BuildModality.GearVR : BuildModality.Cardboard;
        OVRInput.connectedController = (input == InputModality.GearVR_Controller) ? OVRInput.Controller.RTrackedRemote : OVRInput.Controller.None;
        m_gameManager.m_bkgLimbo = Add("Limbo");
        m_gameManager.m_bkgIndoor = Add("Indoor");
        m_gameManager.m_bkgOutdoor = Add("Outdoor");
        m_gameManager.m_bkgInnovative = innovative;
        m_gameManager.m_detailsRoot = details.transform;
    }

    /// <summary>
    /// Carries out one command, then runs a frame; false for a command it does not know.
    /// </summary>
    public bool Execute(string line)
    {
        // Empty entries are dropped, so extra spaces between or around the words are ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0f, y = 0f;
        // A blank line becomes "", which reaches default and is rejected.
        switch ((words.Length == 0) ? "" : words[0])
        {
            // A name that no object has fails the pattern and falls to default.
            case "look" when words.Length == 2 && Find(words[1]) is GameObject target:
                m_camera.LookAt(target.transform.position, Vector3.up);
                m_controller.LookAt(target.transform.position, Vector3.up);
                break;

            // Invariant culture means decimals take a point, as in "mouse 320.5 240".
            case "mouse" when words.Length == 3 && TryParse(words[1], out x) && TryParse(words[2], out y):
                Input.mousePosition = new Vector3(x, y, 0f);
                break;

            // Both cases share one body, and the first word picks down or up. An unknown button
            // name is rejected without running a frame.
            case "press" when words.Length == 2:
            case "release" when words.Length == 2:
                if (!Press(words[1], words[0] == "press"))
                    return false;
                break;

            case "key" when words.Length == 2 && words[1] == "escape":
                // This only sets the release; the frame run at the end of Execute is the one that
                // sees it.
                Input.ReleaseKey(KeyCode.Escape);
                break;

            case "wait" when words.Length == 2 && TryParse(words[1], out x) && x >= 0f:
                // The count is rounded, so "wait 1" runs 60 frames and "wait 0.005" runs none;
                // negative seconds fail the guard.
                for (int frame = 0; frame < Math.Round(x / FrameLength); frame++)
                    Host.RunFrame(FrameLength);
                break;

            case "show":
                Console.WriteLine("state: " + m_gameManager.GetFSMState(EntityState._GAMEMANAGER_State));
                // Lists each active object in Host.objects order, with its yaw when that is
                // non-zero, for example "Limbo(yaw 30)".
                Console.WriteLine("active: " + string.Join(" ", Host.objects.Where(o => o.activeInHierarchy).Select(Describe)));
                break;

            default:
                return false;
        }
        // Every accepted command, "show" included, advances the scene by exactly one frame.
        Host.RunFrame(FrameLength);
        return true;
    }

    public GameObject Find(string name)
    {
        // The first object with that name wins; the result is null when there is none.
        return Host.objects.FirstOrDefault(o => o.name == name);
    }

    private static bool Press(string button, bool down)
    {
        switch (button)
        {
            case "mouse0":  Input.SetMouseButton(0, down); return true;
            case "mouse1":  Input.SetMouseButton(1, down); return true;
            case "trigger": return Press(OVRInput.Button.PrimaryIndexTrigger, down);
            case "touchpad": return Press(OVRInput.Button.PrimaryTouchpad, down);
            case "back":    return Press(OVRInput.Button.Back, down);
            default:        return false;
        }
    }

    private static bool Press(OVRInput.Button button, bool down)
    {
        // The set holds each button once, so pressing twice is the same as pressing once, and
        // releasing an unpressed button does nothing.
        if (down)
            OVRInput.pressedButtons.Add(button);
        else
            OVRInput.pressedButtons.Remove(button);
        return true;
    }

    private static bool TryParse(string word, out float value)
    {
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    private static string Describe(GameObject gameObject)
    {
        float yaw = gameObject.transform.localEulerAngles.y;
        return (yaw == 0f) ? gameObject.name : gameObject.name + "(yaw " + yaw.ToString("0", CultureInfo.InvariantCulture) + ")";
    }

    private static GameObject Add(string name, GameObject parent = null)
    {
        GameObject gameObject = new GameObject(name);
        // A null parent leaves the object at the root.
        gameObject.transform.parent = parent?.transform;
        return gameObject;
    }

    private GameObject Panel(string name)
    {
        GameObject panel = Add(name);
        // The CanvasGroup is what lets UImanager fade the panel instead of switching it at once.
        panel.AddComponent<CanvasGroup>();
        panel.SetActive(false);
        return panel;
    }

    // un bottone a 3 m dalla camera, a yaw e pitch in gradi, con il suo collider
    private void Button(string name, string parent, float yaw, float pitch)
    {
        GameObject button = Add(name, Find(parent));
        double radYaw = yaw * Math.PI / 180.0, radPitch = pitch * Math.PI / 180.0;
        // Converts yaw and pitch to a point 3 m out. Yaw 30, pitch 0 gives 3 × (sin 30°, 0, cos
        // 30°) = (1.5, 0, 2.6), to the right. Since y is -sin(pitch), pitch 25 gives y ≈ -1.27,
        // below.
        button.transform.position = 3f * new Vector3((float)(Math.Sin(radYaw) * Math.Cos(radPitch)), (float)-Math.Sin(radPitch), (float)(Math.Cos(radYaw) * Math.Cos(radPitch)));
        button.AddComponent<Collider>().radius = 0.4f;
    }
}
