/*
 * Uses the Oculus right tracked remote as the pointer. While enabled, each frame it shows or hides
 * the controller model and reticle by connection, and sends the controller's ray to InputManager.
 * It puts the reticle where the ray hits and forwards the trigger, touchpad and Back button as the
 * Touch, Touch2 and Touch3 channels.
 */
using UnityEngine;

namespace Calrano
{
    public class GearVRcontrollerInput : BaseEntity
    {
        [Header("G E A R   V R   C O N T R O L L E R")]
        public Transform    m_mainCamera;
        public Transform    m_controller;
        public Transform    m_controllerRoot;
        public Canvas       m_cnvReticle;
        public Transform    m_reticle;
        // definiscono gli estremi all'interno dei quali devono ruotare i modelli 3d, il resto è
        // l'area dove la posizione del dito sul pad touch registra degli swipe
        public float        m_leftX;
        public float        m_rightX;
        public float        m_minDistance = 1f;
        public float        m_defaultDistance = 10f;
        public float        m_swipeTolerance = 0.5f;
        public bool         m_bEnabled = false;
        
        

        private GameObject  m_lastClickedTarget = null;
        private Quaternion  m_controllerRotation;
        private bool        m_bLongBack = false;
        private float       m_longBackTime = 1f;
        private float       m_longBackTimer = 0f;
        private bool        m_swipeInProgress = false;
        private Vector2     m_startSwipePos = Vector2.zero;
        



        void Start()
        {
            InitializeEntity();

            SetFSMState(EntityState._VRPOINTER_State, EntityState.VRPOINTER_Out);
        }

        void Update()
        {
            if (!m_bEnabled) return;

            GetController();
        }


        private void GetController()
        {
            // When the remote is disconnected, the model and reticle are hidden and nothing is
            // sent, so InputManager keeps the last button states it received.
            bool bConnected = ControllerIsConnected();
            ShowController(bConnected);
            if (!bConnected) return;

            // il raggio parte dal controller, e la reticle sta dove colpisce
            Ray ray = new Ray(m_controller.position, m_controller.forward);
            // The full Ray is sent, so InputManager places its ray at the controller's origin
            // rather than at the world origin.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetCustomRay, ray);

            RaycastHit hit;
            // With no hit, the reticle sits at m_defaultDistance; a hit at 0.3 is drawn at
            // m_minDistance, which is 1 by default.
            float distance = Physics.Raycast(ray, out hit, m_defaultDistance) ? hit.distance : m_defaultDistance;
            m_reticle.position = ray.origin + ray.direction * Mathf.Clamp(distance, m_minDistance, m_defaultDistance);

            // Held states are sent every frame; InputManager turns them into down, up and
            // double-touch edges.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger));
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch2, OVRInput.Get(OVRInput.Button.PrimaryTouchpad));
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch3, OVRInput.Get(OVRInput.Button.Back));
        }


        private bool ControllerIsConnected()
        {
            // Only RTrackedRemote is queried, so a left-hand remote reads as disconnected.
            return OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote);
        }


        
        /// <summary>
        /// Ignores every message.
        /// </summary>
        public override void DeliverMessage(EntityMessage msg, object data = null, float delay = 0)
        {
            if (!m_bEnabled) return;
        }


        
        public void ShowController(bool bOn = true)
        {
            m_controllerRoot.gameObject.SetActive(bOn);
            m_cnvReticle.gameObject.SetActive(bOn);
        }
       


        public void Enable()
        {
            // Clears all three channels so no button stays pressed from a previous system. The
            // model appears on the next Update that finds the remote.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch2, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch3, false);

            // m_touchPeriod is static on InputManager, so this sets the double-touch window for
            // every channel.
            InputManager.m_touchPeriod = 0.4f;
            m_bEnabled = true;
        }



        public void Disable()
        {
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch2, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch3, false);

            ShowController(false);

            // Resets the long-back and swipe fields, so a later Enable starts without a pending
            // gesture.
            m_bLongBack = false;
            m_longBackTimer = 0f;
            m_swipeInProgress = false;

            m_bEnabled = false;
        }
    }
}
