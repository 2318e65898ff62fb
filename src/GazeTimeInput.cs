/*
 * Turns a steady gaze into a click. Each enabled frame, it casts from the camera to show and place
 * the reticle, and it sends the camera's forward direction to InputManager as the pointing ray. A
 * pointer FSM, restarted by InputManager's m_targetChanged flag, moves a dwelled-on target through
 * PreSelection and Selecting to Selected. The touch sent to InputManager is true only in the frame
 * the selection completes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrano
{
    public class GazeTimeInput : BaseEntity
    {
        [Header("V R   R E T I C L E")]
        public Transform    m_mainCamera;
        public Canvas       m_cnvReticle;
        public Transform    m_VRreticleTimer;
        /// <summary>
        /// Bounds on the reticle distance: a hit closer than m_minDistance is drawn at
        /// m_minDistance, and nothing beyond m_defaultDistance is hit at all.
        /// </summary>
        public float        m_minDistance = 1f;
        public float        m_defaultDistance = 10f;
        /// <summary>
        /// With the defaults, the fill starts after 0.5 s on a target and completes 1 s later, so a
        /// click takes about 1.5 s of steady gaze.
        /// </summary>
        public float        m_delayPeriod = 0.5f;
        public float        m_selectionPeriod = 1f;
        public bool         m_bEnabled = false;

        private Image       m_imgReticleTimer;
        private float       m_reticleTimer = 0.0f;
        private GameObject  m_lastClickedTarget = null;

        
    


        void Start ()
        {
            InitializeEntity();

            m_imgReticleTimer = m_VRreticleTimer.GetComponent<Image>();
            SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Out);
        }
        

        
        void Update()
        {
            // se il sistema non è abilitato non eseguo nulla
            if (!m_bEnabled) return;

            // controllo colpito con raggio dritto
            Ray ray = new Ray(m_mainCamera.position, m_mainCamera.forward);
            RaycastHit hit;
            Physics.Raycast(ray, out hit, m_defaultDistance);

            // With no collider within m_defaultDistance the reticle is hidden, but the ray and the
            // FSM below still run.
            if (hit.collider == null)
            {
                m_cnvReticle.gameObject.SetActive(false);
            }
            else
            {
                m_cnvReticle.gameObject.SetActive(true);

                // imposta la distanza del crosshair rispetto al suo viewer
                m_cnvReticle.planeDistance = Mathf.Clamp(hit.distance, m_minDistance, m_defaultDistance);
            }

            // Only a direction is sent; InputManager's Vector3 handler places its ray at the world
            // origin and points it along this direction.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetCustomRay, m_mainCamera.forward);
			
            // il cerchietto di caricamento avanza
            float fillVal = m_imgReticleTimer.fillAmount;

            // variabile di controllo: durante la procedura di "selezione" viene impostata per il frame corrente 
            // a true dopo che il timer di attesa e il secondo timer di selezione sono giunti a fine corsa
            bool bTouch = false;
            
            // cambiamenti nella situazione di ciò su cui si punta
            if (InputManager.m_targetChanged)
            {
                // A new target restarts the delay from PreSelection, and losing the target drops
                // back to Out. Clearing the flag afterwards handles each change once.
                if (InputManager.m_currentTarget == null)
                    SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Out);
                else
                    SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_PreSelection);
                
                InputManager.m_targetChanged = false;
            }
            
            EntityState reticleTimerState = GetFSMState(EntityState._VRPOINTER_State, FSMstate.Current);
            switch (reticleTimerState)
            {
                case EntityState.VRPOINTER_Out:
                // Selected behaves like Out, so after one click nothing more happens until the
                // target changes again.
                case EntityState.VRPOINTER_Selected:

                    m_reticleTimer = 0f;
                    fillVal = 0f;
                    break;


                case EntityState.VRPOINTER_PreSelection:
                    
                    // The frame the delay is reached only switches the state; filling starts on
                    // the next frame.
                    if (m_reticleTimer < m_delayPeriod)
                    {
                        m_reticleTimer += Time.deltaTime;
                    }
                    else
                    {
                        m_reticleTimer = 0f;
                        SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Selecting);
                    }

                    fillVal = 0f;
                    break;


                case EntityState.VRPOINTER_Selecting:

                    // se non è concluso il countdown
                    if (m_reticleTimer < m_selectionPeriod)
                    {
                        // For example, 0.25 s into Selecting with the 1 s default gives a fill of
                        // 0.25.
                        m_reticleTimer += Time.deltaTime;

                        // update del reticle timer
                        fillVal = m_reticleTimer / m_selectionPeriod;
                    }
                    else
                    {
                        // il processo di "touch" è concluso
                        bTouch = true;
                        // bTouch is true only in this frame. On the next frame, Selected sends
                        // false, so InputManager sees a down edge followed by an up edge.
                        m_lastClickedTarget = InputManager.m_currentTarget;
                        SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Selected);
                        m_reticleTimer = 0;
                        fillVal = 0;
                    }
                    break;
            }

            // aggiorna la figura che rappresenta la reticle
            m_imgReticleTimer.fillAmount = fillVal;

            // dedicato ai click singoli
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, bTouch);
        }








        /// <summary>
        /// Accepts messages but acts on none, whether enabled or not.
        /// </summary>
        public override void DeliverMessage(EntityMessage msg, object data = null, float delay = 0)
        {
            if (!m_bEnabled) return;
        }
        public void Enable()
        {
            // Sends touch false first, so InputManager does not keep a pressed state from the
            // previous input system. The FSM, timer and fill then restart from zero.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, false);

            m_cnvReticle.gameObject.SetActive(true);
            SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Out);
            
            m_bEnabled = true;
            m_reticleTimer = 0;
            m_imgReticleTimer.fillAmount = 0f;
        }

        public void Disable()
        {
            // Same reset as Enable, but the reticle is hidden and Update stops running.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, false);

            m_cnvReticle.gameObject.SetActive(false);
            SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Out);

            m_bEnabled = false;
            m_reticleTimer = 0;
            m_imgReticleTimer.fillAmount = 0f;
        }
    }
}
