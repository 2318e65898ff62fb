/*
 * Drives pointing from the mouse. While enabled, each frame it sends a ray direction from the
 * cursor, the left button as Touch, and the right button both as Touch2 and as a two-finger swipe.
 */
using UnityEngine;

namespace Calrano
{
    public class MouseInput : BaseEntity
    {
        public bool   m_bEnabled = false;
        
        
        
        void Start()
        {

        }
        


        void Update()
        {
            // se il sistema non è abilitato non eseguo nulla
            if (!m_bEnabled) return;

            Vector3 mPos = Input.mousePosition;
            // The point 10 units in front of the camera under the cursor, once normalized, becomes
            // a direction from the world origin, which is where InputManager's Vector3 handler
            // starts its ray.
            mPos.z = 10f;

            mPos = Camera.main.ScreenToWorldPoint(mPos);
            mPos.Normalize();
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetCustomRay, mPos);



            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, Input.GetMouseButton(0));

            bool btn1 = Input.GetMouseButton(1);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch2, btn1);

            // Holding the right button keeps SwipeType.TwoFingers active; releasing it sends None,
            // which InputManager reads as the swipe stopping.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetSwipe, btn1 ? SwipeType.TwoFingers : SwipeType.None );
        }

        
        


        public void Enable()
        {
            // Clears every channel before enabling, so no button stays pressed from an earlier
            // input system.
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch2, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetSwipe, SwipeType.None);

            m_bEnabled = true;
            InputManager.m_touchPeriod = 0.4f;
        }



        public void Disable()
        {
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetTouch2, false);
            EntityDB.SendMessage(EntityType.InputManager, string.Empty, EntityMessage.INPUTMANAGER_SetSwipe, SwipeType.None);

            m_bEnabled = false;
        }
    }
}
