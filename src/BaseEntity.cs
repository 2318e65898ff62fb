using UnityEngine.UI;
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace Calrano
{
    /// <summary>
    /// Dictionaries are not serialized by Unity; only m_statesView shows the FSM in the inspector.
    /// </summary>
    [System.Serializable]
    public class BaseEntity : MonoBehaviour
    {
        //////////////////////////////////////////
        /// P U B L I C
        public bool             m_isSingleton;
        public bool             m_dontDestroyOnLoad;                                // indica se non va resettato lo stato tra le scene, usato x le cose di sistema
        public bool             m_bDebug;
        public bool             m_active;                                           // defines if the message should be interpreted
        public bool             m_inputActive;                                      // defines if the message should react to user input
        [ShowOnly]
        [Header("M U L T I   F S M")]
        public string[]         m_statesView;                                       // la view dei valori attuali degli stati dell'FSM..per scopi di debug
        ////////////////////////////////////////////
        ///P R I V A T E
        /// 
        /// la super FSM: permette uno stato associato ad ogni altro tipo di stato..videndo lo stato GENERIC_NONE come uguale a assenza di stato
        private Dictionary<EntityState, EntityState> m_FSM = new Dictionary<EntityState, EntityState>();
        /// <summary>
        /// Holds the value each state slot had before its last SetFSMState; a slot set once reports
        /// GENERIC_None here.
        /// </summary>
        private Dictionary<EntityState, EntityState> m_previousFSM = new Dictionary<EntityState, EntityState>();

        public BaseEntity() { }

        public BaseEntity(bool isSingleton, bool dontDestroyOnLoad)
        {
            m_isSingleton = isSingleton;
            m_dontDestroyOnLoad = dontDestroyOnLoad;
        }

        public bool IsSingleton
        {
            get
            {
                return m_isSingleton;
            }
            set
            {
                m_isSingleton = value;
            }
        }

        public virtual void InitializeEntity()
        {
            if (m_dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
            // Registration is keyed by runtime type name and GameObject name; a second entity with
            // the same pair is not added.
            EntityDB.AddEntity(this);
        }

        ////////////////////////////////////////////////
        /// FSM handling methods
        
        public void SetFSMState(EntityState stateId, EntityState stateValue)
        {
            // Existing slot: shift current into previous before overwriting, so Previous always
            // lags by one write.
            if (m_FSM.ContainsKey(stateId))
            {
                m_previousFSM[stateId] = m_FSM[stateId];
                m_FSM[stateId] = stateValue;
            }
            else
            {
                // nuovo stato
                m_previousFSM.Add(stateId, EntityState.GENERIC_None);
                m_FSM.Add(stateId, stateValue);
            }

            // Array is rebuilt only when the slot count changes; otherwise it is rewritten in
            // place in dictionary order.
            if ((m_statesView == null) || (m_statesView.Length != m_FSM.Count))
            {
                m_statesView = null;
                m_statesView = new string[m_FSM.Count];
            }

            int i = 0;
            foreach (KeyValuePair<EntityState, EntityState> stateInFSM in m_FSM)
            {
                m_statesView[i] = stateInFSM.Value.ToString();
                i++;
            }

            if (m_bDebug)
            {
                // Logs after the write, so previous and current are the pair this call produced.
                Debug.Log(">>>>> " + DateTime.UtcNow.ToLongTimeString() + " " + GetType().Name + "::" + name + " ####### " + m_previousFSM[stateId].ToString() + " => " + m_FSM[stateId].ToString());
            }
        }

        /// <summary>
        /// A slot never set returns GENERIC_None for both Current and Previous, the same as a slot
        /// explicitly set to GENERIC_None.
        /// </summary>
        public EntityState GetFSMState(EntityState stateId, FSMstate fsmState = FSMstate.Current)
        {
            switch (fsmState)
            {
                case FSMstate.Current:
                    if (m_FSM.ContainsKey(stateId))
                        return m_FSM[stateId];
                    break;
                case FSMstate.Previous:
                    if (m_previousFSM.ContainsKey(stateId))
                        return m_previousFSM[stateId];
                    break;
            }
            return EntityState.GENERIC_None;
        }


        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }


        // ** DeliverMessage
        // function used for broadcasting of messages
        public virtual void DeliverMessage(EntityMessage msg, object data = null, float delay = 0)
        {
            // Exceptions from Activate/Deactivate or overrides are logged and swallowed so one
            // entity cannot break a broadcast loop.
            try
            {
                switch (msg)
                {
                    case EntityMessage.GENERIC_Activate:
                        Activate();
                        break;
                    case EntityMessage.GENERIC_Deactivate:
                        Deactivate();
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
            }
        }

        void PlaySound(AudioSource audioSource, bool bAsIs = true, bool bLoop = false, float volume = 1.0f, float pan = 0.0f)
        {
            try
            {
                // With bAsIs the AudioSource keeps its inspector volume, pan and loop settings;
                // the arguments are ignored.
                if (!bAsIs)
                {
                    audioSource.volume = volume;
                    audioSource.panStereo = pan;
                    audioSource.loop = bLoop;
                }
                audioSource.Play();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

        /// <summary>
        /// Flags are set before InitializeUI so overrides see the entity already active.
        /// </summary>
        public virtual void Activate(bool bImmediate = false)
        {
            m_active = true;
            m_inputActive = true;

            InitializeUI(bImmediate);
        }

        public virtual void InitializeUI(bool bImmediate)
        {
        }

        /// <summary>
        /// FinalizeUI runs while the entity is still active, the reverse order of Activate.
        /// </summary>
        public virtual void Deactivate(bool bImmediate = false)
        {
            FinalizeUI(bImmediate);

            m_active = false;
            m_inputActive = false;
        }

        public virtual void FinalizeUI(bool bImmediate)
        {
        }

        void OnDestroy()
        {
            // Removes its own registration by current type and name; a renamed GameObject must go
            // through EntityDB.SetEntityName or this lookup misses it.
            if (EntityDB.GetEntity(GetType().Name, name) == this)
                EntityDB.RemoveEntity(GetType().Name, name);
        }
    }
}
