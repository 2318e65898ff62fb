/*
 * Holds the type-name strings used to address entities through EntityDB, where entities are
 * registered under their class name.
 */
using UnityEngine;

namespace Calrano
{
    public static class EntityType
    {
        /// <summary>
        /// Passed as the addressee type, this makes EntityDB.SendMessage deliver to every
        /// registered entity.
        /// </summary>
        public static string BROADCAST = "BROADCAST";

        // ADD HERE ALL YOUR ENTITY TYPES --------
        public static string GameManager          = "GameManager";
        public static string UImanager            = "UImanager";
        public static string InputManager         = "InputManager";
        public static string VoiceManager         = "VoiceManager";
        public static string Displayer            = "Displayer";
        public static string MouseInput           = "MouseInput";
    }
}
