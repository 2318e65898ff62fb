/*
 * Declares the enums the scripts share: the FSM slots with their values, the messages entities
 * send, the UI objects UImanager handles, and the build and input modalities chosen at start.
 */
namespace Calrano
{
    /// <summary>
    /// The FSM slots (starting with "_") and their values; GENERIC_None stands for no state.
    /// </summary>
    public enum EntityState
    {
        /// <summary>
        /// As the first member it is the default value, which GetFSMState returns for a slot never
        /// set.
        /// </summary>
        GENERIC_None,

        _GAMEMANAGER_State,
        GAMEMANAGER_MainMenu,
        GAMEMANAGER_Indoor,
        GAMEMANAGER_Outdoor,
        GAMEMANAGER_Innovative,
        GAMEMANAGER_Displaying,

        _VRPOINTER_State,
        VRPOINTER_Out,
        VRPOINTER_PreSelection,
        VRPOINTER_Selecting,
        VRPOINTER_Selected,
    }

    public enum FSMstate
    {
        Current,
        /// <summary>
        /// Picks the value held before the last SetFSMState; that is GENERIC_None after the first
        /// set.
        /// </summary>
        Previous,
    }

    public enum EntityMessage
    {
        GENERIC_Activate,
        GENERIC_Deactivate,
        GENERIC_Show,
        GENERIC_Hide,
        GENERIC_Quit,

        UI_Click,

        INPUTMANAGER_SetInputSystem,
        INPUTMANAGER_SetTouch,
        INPUTMANAGER_SetTouch2,
        INPUTMANAGER_SetTouch3,
        INPUTMANAGER_SetCustomRay,
        INPUTMANAGER_SetSwipe,
        INPUTMANAGER_ItemSelected,
        INPUTMANAGER_ItemDeselected,

        /// <summary>
        /// Passed to RemoveMessage to clear pending messages, as the tests do between runs.
        /// </summary>
        ENTITYDB_EraseAllMessages,
    }

    // gli oggetti dell'UI che UImanager mostra e nasconde
    public enum UIobjectID
    {
        /// <summary>
        /// These values are used as indexes into UImanager's arrays, so this order must match the
        /// order of m_UIobjects.
        /// </summary>
        MainMenu,
        IndoorMenu,
        Flags,
        Back,
    }

    public enum BuildModality
    {
        GearVR,
        Cardboard,
    }

    public enum InputModality
    {
        Mouse,
        Gaze_Time,
        GearVR_Controller,
    }

    public enum SwipeType
    {
        None,
        TwoFingers,
    }

    // indice del suono in InputManager.m_sounds
    public enum InputSound
    {
        Click,
    }

    public enum ButtonId
    {
    }
}
