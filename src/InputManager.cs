using System;
using UnityEngine;

namespace Calrano
{
    /// <summary>
    /// Central input state: pointing devices push rays and touches here, and other code reads the
    /// static flags each frame.
    /// </summary>
    public class InputManager : BaseEntity
    {
        public static bool          m_isInteractive = true;

        // raggio principale
        public Transform            m_mainCamera;
        public Transform            m_ray;

        // selezione dei device per il puntamento
        [Header("I N P U T   S Y S T E M S")]
        public MouseInput           m_mouseInput;
        public GazeTimeInput        m_gazeTimeInput;
        public GearVRcontrollerInput m_gearVRcontrollerInput;
        public InputModality        m_GearVRInputModality;
        public InputModality        m_CardboardInputModality;

        // target dei raggi
        public static GameObject    m_currentTarget = null;
        public static GameObject    m_previousTarget = null;
        public static bool          m_targetChanged = false;

        // gestione dei "touch" (sia mouse che touch device)
        public static Touch[]       m_touches;
        /// <summary>
        /// The Down, Up and double flags last until the next message on that channel; devices send
        /// every frame, so they hold for a single frame.
        /// </summary>
        public static bool          m_touchDown = false;    // è vero solo nel frame in cui il puntatore è sceso
        public static bool          m_touch = false;        // è vero se il puntatore è "giù"
        public static bool          m_touchUp = false;      // è vero solo nel frame in cui il puntatore è risalito
        public static bool          m_doubleTouch = false;  // è vero solo nel frame in cui il puntatore è riscenso
        /// <summary>
        /// The same window limits the cooldown between touch 2 and touch 3 double touches.
        /// </summary>
        public static float         m_touchPeriod = 0.4f;   // durata massima della combinazione down+up per registrare un DoubleTouch

        public static GameObject    m_lastTouchedTarget = null;
        private float               m_touchTimer;

        // suoni
        [Header("S U O N I")]
        public  AudioSource         m_sndClick;
        public  AudioSource         m_sndClick2;
        public  AudioSource         m_sndDoubleClick2;
        public  AudioSource         m_sndDrag;
        public  AudioSource         m_sndDrop;
        public  AudioSource         m_sndSwipe;
        public static InputModality m_inputModality;
        public static AudioSource[] m_sounds;


        /// <summary>
        /// Touch 2 passa attraverso un suo semplice DoubleTouch e il CoolDown, quindi i parametri sono diversi
        /// </summary>
        public static bool          m_touch2Down = false;      // è vero solo nel frame in cui il puntatore è sceso
        public static bool          m_touch2 = false;          // è vero se il puntatore è "giù"
        public static bool          m_touch2Up = false;        // è vero solo nel frame in cui il puntatore è risalito
        public static bool          m_doubleTouch2 = false;    // è vero solo nel frame in cui il puntatore è riscenso
        
        private float               m_touch2Timer;

        // cool down periodo fra un click e l'altro
        private float               m_coolDownTimer = 0f;


        /// <summary>
        /// Touch 3 è sempre identico a touch 2 con sistema dei timer distinto
        /// </summary>
        public static bool          m_touch3Down = false;      // è vero solo nel frame in cui il puntatore è sceso
        public static bool          m_touch3 = false;          // è vero se il puntatore è "giù"
        public static bool          m_touch3Up = false;        // è vero solo nel frame in cui il puntatore è risalito
        public static bool          m_doubleTouch3 = false;    // è vero solo nel frame in cui il puntatore è riscenso
    
        private float               m_touch3Timer;


        /// <summary>
        /// Gli swipe avanzano in sequenza per mezzo delle istruzioni: Swipe(Gear)TouchDown, SwipeStarted, SwipeNormal(s), SwipeStopped(Gear)TouchUp.
        /// Le istruzioni sono attive nel proprio frame e sono praticamente equivalenti
        /// </summary>
        public static bool          m_swipeStarted = false;
        public static bool          m_swipe = false;
        public static bool          m_swipeStopped = false;
        public static SwipeType     m_swipeType = SwipeType.None;
        public static Vector3        m_deltaSwipe = Vector3.zero;

        // controlla un cooldown successivo allo swipe per evitare click indesiderati al rilascio del dito
        private float               m_swipeCooldownTimer = 0f;
        public float                m_swipeCooldDownPeriod = 0.5f;
      



        
        void Start()
        {
            InitializeEntity();

            // inizializzazione del double-click
            m_touchTimer    = m_touchPeriod;
            // The timers start at the full period, so the first press is never taken as a double
            // touch.
            m_touch2Timer   = m_touchPeriod;
            m_touch3Timer   = m_touchPeriod;
            m_coolDownTimer = m_touchPeriod;

            // Slots follow the InputSound value cast to int; slots 2 and 5 both play m_sndDrop.
            m_sounds = new AudioSource[7];

            m_sounds[0] = m_sndClick;
            m_sounds[1] = m_sndClick2;
            m_sounds[2] = m_sndDrop;
            m_sounds[3] = m_sndDoubleClick2;
            m_sounds[4] = m_sndDrag;
            m_sounds[5] = m_sndDrop;
            m_sounds[6] = m_sndSwipe;
        }



        void InitializeInputSystem()
        {
            try
            {	
                // Every device is disabled before one is enabled, so at most one drives input at a
                // time.
                m_mouseInput.Disable();
                m_gazeTimeInput.Disable();
                m_gearVRcontrollerInput.Disable();

                // Any other build modality keeps the previous m_inputModality.
                switch (GeneralData.buildModality)
                {
                    case BuildModality.GearVR:
                        m_inputModality = m_GearVRInputModality;
                        break;


                    case BuildModality.Cardboard:
                        m_inputModality = m_CardboardInputModality;
                        break;
                }


                switch (m_inputModality)
                {
                    case InputModality.Mouse:
                        m_mouseInput.Enable();
                        break;


                    case InputModality.Gaze_Time:
                        m_gazeTimeInput.Enable();
                        break;


                    case InputModality.GearVR_Controller:
                        m_gearVRcontrollerInput.Enable();
                        break;
                }
            }


            catch (Exception e)
            {
                Debug.Log(e.ToString());
            } 
        }


      

       

        void Update()
        {
            // aggiorna i timer di continuo
            if (m_touchTimer    < m_touchPeriod)  m_touchTimer += Time.deltaTime;
            if (m_touch2Timer   < m_touchPeriod)  m_touch2Timer += Time.deltaTime;
            if (m_touch3Timer   < m_touchPeriod)  m_touch3Timer += Time.deltaTime;
            if (m_coolDownTimer < m_touchPeriod)  m_coolDownTimer += Time.deltaTime;

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // On Android Back sends the app to the background instead of quitting it.
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");      
                    activity.Call<bool>("moveTaskToBack", true);
                }
                else
                    Application.Quit();
            }
        }



        public override void DeliverMessage(EntityMessage msg, object data = null, float delay = 0f)
        {
            switch (msg)
            {

                case EntityMessage.INPUTMANAGER_SetInputSystem:
                    InitializeInputSystem();
                break;


                case EntityMessage.INPUTMANAGER_SetTouch:
                    // A click reaches the GameManager only on the frame the touch goes down while
                    // something is targeted; holding does not repeat it.
                    SetTouch((bool)data);

                    // se si è puntato su qualcosa
                    if (m_currentTarget != null)
                    {
                        // e c'è stato un Down o un DoubleTouch
                        if (m_touchDown)
                        {
                            EntityDB.SendMessage(EntityType.GameManager, string.Empty, EntityMessage.UI_Click, m_currentTarget);
                        }
                    }
                break;
			
			

                case EntityMessage.INPUTMANAGER_SetTouch2:
                    SetTouch2((bool)data);
                break;
			
			

                case EntityMessage.INPUTMANAGER_SetTouch3:
                    SetTouch3((bool)data);
                break;


                case EntityMessage.INPUTMANAGER_SetCustomRay:
                    // sincronizzazione del ray
                    if (data.GetType() == typeof(Vector3))
                    {
                        SetCustomRay((Vector3)data);
                    }
                    else if (data.GetType() == typeof(Ray))
                    {
                        SetCustomRay( ((Ray)data).origin, ((Ray)data).direction );
                    }
                    SelectTarget();
                break;


                case EntityMessage.INPUTMANAGER_SetSwipe:
                    SetSwipe((SwipeType)data);
                break;



                case EntityMessage.INPUTMANAGER_ItemSelected:

                    GameObject newItem = (GameObject)data;
                    m_previousTarget = m_currentTarget;
                    m_currentTarget = newItem;
                    // Selecting the same object again does not raise m_targetChanged.
                    m_targetChanged = m_currentTarget != m_previousTarget;
                    Debug.Log(m_previousTarget + " -> " + m_currentTarget);
                break;
			


                case EntityMessage.INPUTMANAGER_ItemDeselected:

                    newItem = (GameObject)data;
                    // A deselect only clears the target if it is still the current one, so a late
                    // deselect cannot drop a newer target.
                    if (m_currentTarget == newItem)
                    {
                        m_previousTarget = m_currentTarget;
                        m_currentTarget = null;
                        m_targetChanged = m_currentTarget != m_previousTarget;
                        Debug.Log(m_previousTarget + " -> " + m_currentTarget);
                    }
                break;
            }
        }







        /// <summary>
        /// An unassigned sound is skipped; an index outside the seven slots, or a call before
        /// Start, throws and is only logged.
        /// </summary>
        public static void PlaySound(InputSound snd, ulong delay = 0)
        {
            try
            {
                if (m_sounds[ (int)snd ] != null)
                    m_sounds[ (int)snd ].Play(delay);
            }

            catch (Exception e)
            {
                Debug.Log(e.ToString());
            } 
        }



        void SetTouch(bool bTouch)
        {
            bool wasDown = m_touch;
            m_touch = bTouch;
            m_touchDown = (m_touch == true && wasDown == false);
            m_touchUp = (m_touch == false && wasDown == true);
            m_doubleTouch = false;

            if (m_touchDown == true)
            {
                // toglie il vecchio obiettivo, mette il corrente
                GameObject old = m_lastTouchedTarget;
                m_lastTouchedTarget = m_currentTarget;

                // controlla se l'oggetto di input è cambiato (in questo caso non fa partire il doubleTouch)
                if (m_currentTarget != old) return;


                // rileva un DoubleTouch
                if (m_touchTimer < m_touchPeriod)
                {
                    m_doubleTouch = true;
                    // Pushing the timer to the period stops a third quick tap from also counting
                    // as a double.
                    m_touchTimer = m_touchPeriod;
                }
                else
                {
                    m_touchTimer = 0f;
                }
            }
        }
        


        void SetTouch2(bool bTouch)
        {
            bool wasDown = m_touch2;
            m_touch2 = bTouch;
            m_touch2Down = (m_touch2 == true && wasDown == false);
            m_touch2Up = (m_touch2 == false && wasDown == true);
            m_doubleTouch2 = false;

            // previene click troppo ravvicinati
            if (m_coolDownTimer < m_touchPeriod) return;

            if (m_touch2Down == true)
            {
                // rileva un DoubleTouch
                if (m_touch2Timer < m_touchPeriod)
                {
                    m_doubleTouch2 = true;
                    m_touch2Timer = m_touchPeriod;
                    // Touch 2 and touch 3 share this cooldown, so a double on one blocks doubles
                    // on both for m_touchPeriod.
                    m_coolDownTimer = 0f;
                }
                else
                {
                    m_touch2Timer = 0f;
                }
            }
        }
        
       

        void SetTouch3(bool bTouch)
        {
            bool wasDown = m_touch3;
            m_touch3 = bTouch;
            m_touch3Down = (m_touch3 == true && wasDown == false);
            m_touch3Up = (m_touch3 == false && wasDown == true);
            m_doubleTouch3 = false;

            // previene click troppo ravvicinati
            if (m_coolDownTimer < m_touchPeriod) return;

            if (m_touch3Down == true)
            {
                // rileva un DoubleTouch
                if (m_touch3Timer < m_touchPeriod)
                {
                    m_doubleTouch3 = true;
                    m_touch3Timer = m_touchPeriod;
                    m_coolDownTimer = 0f;
                }
                else
                {
                    m_touch3Timer = 0f;
                }
            }
        }
       
        

        void SetCustomRay(Vector3 direction)
        {
            // The direction is applied from the world origin, not from the camera position.
            m_ray.position = Vector3.zero;
            m_ray.LookAt(direction, Vector3.up);
        }



        void SetCustomRay(Vector3 origin, Vector3 direction)
        {
            m_ray.position = origin;

            m_ray.LookAt(m_ray.position + direction, Vector3.up);
        }
       
        

        void SelectTarget()
        {
            // il target è ciò che il ray colpisce: quando cambia si deseleziona il vecchio e si seleziona il nuovo
            RaycastHit hit;
            Physics.Raycast(new Ray(m_ray.position, m_ray.forward), out hit, float.MaxValue);
            GameObject target = (hit.collider != null) ? hit.collider.gameObject : null;
            if (target == m_currentTarget) return;

            if (m_currentTarget != null) DeliverMessage(EntityMessage.INPUTMANAGER_ItemDeselected, m_currentTarget);
            if (target != null) DeliverMessage(EntityMessage.INPUTMANAGER_ItemSelected, target);
        }



        void SetSwipe(SwipeType swipeType)
        {
            m_swipeType = swipeType;
            bool wasDown = m_swipe;
            // m_swipeStarted and m_swipeStopped are true only on the call where the swipe state
            // changes.
            m_swipe = (swipeType != SwipeType.None);
            m_swipeStarted = (m_swipe == true && wasDown == false);
            m_swipeStopped = (m_swipe == false && wasDown == true);
        }
    }
}
