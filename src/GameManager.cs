/*
 * Boots the app and drives its top-level menu flow. Start fills GeneralData with the build
 * modality, the saved language, the region and the UI string table. It then enters the MainMenu
 * state and asks InputManager to choose an input system. Clicks arrive through DeliverMessage as
 * UI_Click. ManageClickedButton maps the clicked object's name to a language change, a detail
 * toggle, a Displayer request or a new FSM state, and every state change is followed by
 * InitializeState, which switches backgrounds and sends show/hide requests to the UI manager.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.XR;

namespace Calrano
{
    public class GameManager : BaseEntity
    {
        /// <summary>
        /// Copied into GeneralData.buildModality at Start; InputManager reads it there to choose
        /// between the GearVR and Cardboard input modalities.
        /// </summary>
        public BuildModality m_buildModality;

        [Header("S F O N D I")]
        public GameObject m_bkgLimbo;
        public GameObject m_bkgIndoor;
        public GameObject m_bkgOutdoor;
        public GameObject m_bkgInnovative;
        /// <summary>
        /// Parent of the detail objects: a "det" click shows one of its children by name, and
        /// entering the Innovative state hides all of them.
        /// </summary>
        public Transform m_detailsRoot;

        void Start()
        {
            InitializeEntity();

            XRSettings.eyeTextureResolutionScale = 1.2f;

            // esegue l'inizializzazione dei dati generici
            GeneralData.buildModality = m_buildModality;
            // Falls back to "it" when no language was saved; the value is written back whenever an
            // "it" or "en" button is clicked.
            GeneralData.language      = PlayerPrefs.GetString("DAvr360_language", "it");
            GeneralData.region        = PreciseLocale.GetRegion();
            // Joins the two parts with a '-' char; for example, language "en" and a region "US"
            // give "en-US".
            GeneralData.languageAndRegion = GeneralData.language + '-' + GeneralData.region;

            // inizializza l'oggetto JSON per le stringhe dell'UI
            TextAsset GD_textAsset = Resources.Load("GeneralData") as TextAsset;
            // Keeps only the "Strings" object of the GeneralData resource. Start has no try block,
            // so if the resource is missing the ToString call throws, and the state setup and
            // input request below never run.
            GeneralData.localizedString = JObject.Parse(GD_textAsset.ToString())["Strings"].Value<JObject>();

            // The state has to be set before InitializeState, which reads the current state to
            // decide what to show.
            SetFSMState(EntityState._GAMEMANAGER_State, EntityState.GAMEMANAGER_MainMenu);
            InitializeState();

            // richiede ai vari manager di inizializzarsi
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetInputSystem, null);
        }

        void Update()
        {

        }


        /// <summary>
        /// Handles GENERIC_Quit and UI_Click and ignores every other message; an exception on
        /// either path is logged and not rethrown.
        /// </summary>
        public override void DeliverMessage(EntityMessage msg, object data = null, float delay = 0f)
        {
            try
            {
                switch (msg)
                {
                    case EntityMessage.GENERIC_Quit:
                        Application.Quit();
                        break;


                    case EntityMessage.UI_Click:

                        // data must be a GameObject, as InputManager sends for its current target;
                        // any other payload makes this cast throw into the catch below.
                        ManageClickedButton(((GameObject) data).name);
                    break;
                }
            }


            catch (Exception e)
            {
                Debug.Log(e.ToString());
            } 
        }



        /// <summary>
        /// Picks the action from the clicked object's name alone, so scene objects must be named to
        /// match these cases; any name that matches nothing is passed to the Displayer as a content
        /// id.
        /// </summary>
        private void ManageClickedButton(string btnName)
        {
            Debug.Log("CLICK: " + btnName);

            switch (btnName)
            {
                case "btnBack":
                    EntityState current = GetFSMState(EntityState._GAMEMANAGER_State, FSMstate.Current);
                    EntityState previous = GetFSMState(EntityState._GAMEMANAGER_State, FSMstate.Previous);

                    // Previous is the state before Displaying: Indoor, then an item, then Back
                    // returns to Indoor and redraws it. From any other state, Back goes to
                    // MainMenu.
                    if (current == EntityState.GAMEMANAGER_Displaying)
                    {
                        EntityDB.SendMessage(EntityType.Displayer, string.Empty, EntityMessage.GENERIC_Deactivate, null);
                        SetFSMState(EntityState._GAMEMANAGER_State, previous);	
                    }
                    else
                    {
                        SetFSMState(EntityState._GAMEMANAGER_State, EntityState.GAMEMANAGER_MainMenu);	
                    }
                    InitializeState();
                    break;


                case "it":
                case "en":
                    // Updates and persists the language only; the state is not reinitialized here.
                    GeneralData.language = btnName;
                    GeneralData.languageAndRegion = GeneralData.language + '-' + GeneralData.region;
                    PlayerPrefs.SetString("DAvr360_language", GeneralData.language);
                    break;


                case "btnIndoor":
                    SetFSMState(EntityState._GAMEMANAGER_State, EntityState.GAMEMANAGER_Indoor);
                    InitializeState();
                break;


                case "btnOutdoor":
                    SetFSMState(EntityState._GAMEMANAGER_State, EntityState.GAMEMANAGER_Outdoor);
                    InitializeState();
                break;


                case "btnInnovative":
                    SetFSMState(EntityState._GAMEMANAGER_State, EntityState.GAMEMANAGER_Innovative);
                    InitializeState();
                break;


                default:
                    // For detail buttons, every child of m_detailsRoot is hidden, then the child
                    // named by the rest of the name is shown, so "detEngine" shows "Engine". If
                    // there is no such child, all stay hidden.
                    if (btnName.StartsWith("det"))
                    {
                        foreach (Transform child in m_detailsRoot)
                        child.gameObject.SetActive(false);

                        string detName = btnName.Substring(3);
                        Transform detail = m_detailsRoot.Find(detName);
                        if (detail != null)
                        detail.gameObject.SetActive(true);


                    }
                    else
                    {
                        // The name is the Displayer's target string. The state then moves to
                        // Displaying, so Back can return to the state that was current before.
                        EntityDB.SendMessage(EntityType.Displayer, btnName, EntityMessage.GENERIC_Activate, null);
                        SetFSMState(EntityState._GAMEMANAGER_State, EntityState.GAMEMANAGER_Displaying);
                        InitializeState();
                    }
                    
                break;
            }
        }


        /// <summary>
        /// Applies the visuals for the current state. Each case touches only the objects it names,
        /// so a background not listed keeps its previous active state.
        /// </summary>
        private void InitializeState()
        {
            try
            {
                EntityState state = GetFSMState(EntityState._GAMEMANAGER_State, FSMstate.Current);
                switch (state)
                {
                    case EntityState.GAMEMANAGER_MainMenu:
                        m_bkgIndoor.SetActive(false);
                        m_bkgOutdoor.SetActive(false);
                        m_bkgInnovative.SetActive(false);

                        m_bkgLimbo.SetActive(true);
                        // Turns the limbo background about the vertical axis to the camera's yaw,
                        // so it faces where the player is looking.
                        float ryMenu = Camera.main.transform.localEulerAngles.y;
                        m_bkgLimbo.transform.localEulerAngles = ryMenu * Vector3.up;

                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Hide, UIobjectID.IndoorMenu);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.MainMenu);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Flags);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Back);
                    break;


                    case EntityState.GAMEMANAGER_Indoor:
                        // Only switches this background on; going to MainMenu or Displaying is
                        // what turns it off again.
                        m_bkgIndoor.SetActive(true);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Back);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Hide, UIobjectID.MainMenu);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Flags);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.IndoorMenu);
                    break;


                    case EntityState.GAMEMANAGER_Outdoor:
                        m_bkgOutdoor.SetActive(true);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Hide, UIobjectID.MainMenu);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Back);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Flags);
                    break;


                    case EntityState.GAMEMANAGER_Innovative:
                        m_bkgInnovative.SetActive(true);
                        // Entering Innovative hides every detail, so none stays visible from an
                        // earlier visit.
                        foreach (Transform child in m_detailsRoot)
                            child.gameObject.SetActive(false);
                        
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Hide, UIobjectID.MainMenu);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Back);
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Flags);
                    break;


                    case EntityState.GAMEMANAGER_Displaying:
                        m_bkgIndoor.SetActive(false);
                        m_bkgOutdoor.SetActive(false);
                        m_bkgInnovative.SetActive(false);


                        // l'immagine di sfondo limbo sarà nella posizione angolare del player quando si torna nel menù
                        ryMenu = Camera.main.transform.localEulerAngles.y;
                        // ryMenu is the variable declared in the MainMenu case; switch sections
                        // share one scope, so it is only reassigned here.
                        m_bkgLimbo.transform.localEulerAngles = ryMenu * Vector3.up;

                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Show, UIobjectID.Back);
                        // Flags are hidden while content is displayed; every other state shows
                        // them again.
                        EntityDB.SendMessage(EntityType.UImanager, string.Empty, EntityMessage.GENERIC_Hide, UIobjectID.Flags);
                    break;

                }
            }


            catch (Exception e)
            {
                // A failure here, such as an unassigned background field, is logged and leaves the
                // state applied only up to the failing line.
                Debug.Log(e.ToString());
            }
        }
    }
}
