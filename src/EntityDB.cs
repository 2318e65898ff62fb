using UnityEngine.UI;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

namespace Calrano
{
    // This object can be used to exchange messages between BaseEntity Objects
    // While DelayedMessage objects can be used to implement mechanism that are time independant
    public class EntityDB : MonoBehaviour
    {
        public      bool                    m_dontDestroyOnLoad;
        /// <summary>
        /// Static, so the registry and delayed queue outlive any single EntityDB instance and are
        /// shared across scenes.
        /// </summary>
        public      static EntityDB         m_entityDB;                     // pseudo singleton, so we can pass messages to ourselves or access member variables
        private     static Dictionary<string, Dictionary<string, BaseEntity>>   m_entities      = new Dictionary<string, Dictionary<string, BaseEntity>>();
        private     static List<DelayedMessage>                                 m_delayedMessages = new List<DelayedMessage>();
        

        // Use this for initialization
        void Start()
        {
            if (m_dontDestroyOnLoad)
            {
                if (m_entityDB == null)
                {
                    DontDestroyOnLoad(gameObject);
                    m_entityDB = this;
                }
                else if (m_entityDB != this)
                {
                    // A second persistent EntityDB destroys itself, yet the registry clear below
                    // still runs in this frame.
                    Destroy(gameObject);
                }
            }
            else
            {
                m_entityDB = this;
            }

            //clean up entityDB when a scene start
            RemoveEntity(string.Empty, string.Empty);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_delayedMessages.Count == 0)
                return;

            // scala il delay dei messaggi bufferizzati..quando è scaduto li rispedisce (fino a maxAttempts tentativi)
            for (int i = 0; i < m_delayedMessages.Count; i++)
            {
                DelayedMessage delayedMsg = m_delayedMessages[i];
                // A message counts down while its delay is positive, then is retried once and
                // dropped from the list.
                if (delayedMsg.m_delay > 0f)
                {
                    delayedMsg.m_delay -= Time.deltaTime;
                }
                else
                {
                    delayedMsg.m_nAttempt++;
                    // The retry calls SendMessage with the remaining delay, now at most 0, so it
                    // goes out immediately; if the recipient is still missing a fresh message is
                    // queued carrying the attempt count.
                    if (delayedMsg.m_nAttempt <= DelayedMessage.maxAttempts)
                        SendMessage(delayedMsg.m_addresseeType, delayedMsg.m_addresseeName, delayedMsg.m_message, delayedMsg.m_data, delayedMsg.m_delay, delayedMsg.m_nAttempt);

                    // Removed whether or not it was sent; decrementing i keeps the loop on the
                    // element that shifted into this slot.
                    m_delayedMessages.RemoveAt(i);
                    i--;
                }
            }
        }

#region entityDB management

        public static void AddEntity(BaseEntity ent)
        {
            string entityType = ent.GetType().Name;
            string entityName = ent.name;
            // An entity already registered is ignored; another with its type and name goes on to
            // the singleton check.
            if (GetEntity(entityType, entityName) == ent)
                return;

            if (!m_entities.ContainsKey(entityType))
            {
                m_entities.Add(entityType, new Dictionary<string, BaseEntity>());
            }

            // controlla se il singleton non è un duplicato
            if ((ent.IsSingleton) && (m_entities[entityType].Count > 0))
            {
                Destroy(ent.gameObject);
                Debug.Log("ELIMINATO DUPLICATO DI SINGLETON " + entityType + "::" + entityName);
                return;
            }

            if (!m_entities[entityType].ContainsKey(entityName))
                m_entities[entityType].Add(entityName, ent);

            Debug.Log("AGGIUNTO " + entityType + "::" + m_entities[entityType][entityName]);
        }

        public static void RemoveEntity(string entType, string entName)
        {
            Debug.Log("RIMOZIONE " + entType + "::" + entName);

            // azzera l'intero DB
            if (entType == string.Empty && entName == string.Empty)
            {
                // Clear on empty type and name; callers passing two empty strings by mistake wipe
                // the registry.
                m_entities.Clear();
            }
            // per tutti i componenti elimina "entName" indipendentemente dal tipo di componente
            else if (entType == string.Empty)
            {
                foreach (KeyValuePair<string, Dictionary<string, BaseEntity>> dictPair in m_entities)
                {
                    foreach (KeyValuePair<string, BaseEntity> entPair in dictPair.Value)
                    {
                        // Matches on the GameObject name, but removal uses the dictionary key;
                        // break is needed because removing while enumerating that dictionary would
                        // throw.
                        if (entPair.Value.name == entName)
                        {
                            dictPair.Value.Remove(entName);
                            break;
                        }
                    }
                }
            }
            // elimina tutte le componenti di un certo tipo
            else if (entName == string.Empty)
            {
                if (m_entities.ContainsKey(entType))
                    m_entities.Remove(entType);
            }
            // elimina un certo componente di un certo tipo
            else
            {
                if (m_entities.ContainsKey(entType))
                {
                    if (m_entities[entType].ContainsKey(entName))
                        m_entities[entType].Remove(entName);
                }
            }
        }

        /// <summary>
        /// Returns the live inner dictionary, not a copy; null when the type was never registered
        /// or was removed.
        /// </summary>
        public static Dictionary<string, BaseEntity> GetEntities(string entType)
        {
            if (m_entities.ContainsKey(entType))
                return m_entities[entType];

            return null;
        }

        public static BaseEntity GetEntity(string entType, string entName)
        {
            // cerca senza radio l'entità entName
            if (entType == string.Empty)
            {
                foreach (KeyValuePair<string, Dictionary<string, BaseEntity>> dictPair in m_entities)
                {
                    if (dictPair.Value.ContainsKey(entName))
                        return (dictPair.Value[entName]);
                }
            }
            // cerca la prima entità di entType
            else if (entName == string.Empty)
            {
                Dictionary<string, BaseEntity> entities = GetEntities(entType);
                if (entities == null)
                    return null;

                foreach (KeyValuePair<string, BaseEntity> entPair in entities)
                {
                    // Returns the first entry in dictionary enumeration order, which is not a
                    // defined choice among several.
                    return (entPair.Value);
                }
            }
            else
            {
                if (m_entities.ContainsKey(entType))
                {
                    if (m_entities[entType].ContainsKey(entName))
                        return (m_entities[entType][entName]);
                }
            }
            return null;
        }


        public static EntityState GetState(string entType, string entName, EntityState stateId)
        {
            BaseEntity entity = GetEntity(entType, entName);
            if (entity == null)
            {
                return EntityState.GENERIC_None;
            }
            return entity.GetFSMState(stateId);
        }

        public static void SetEntityName(string entType, string entCurrentName, string entNewName)
        {
            if (m_entities.ContainsKey(entType))
            {
                if (m_entities[entType].ContainsKey(entCurrentName))
                {
                    // Remove and re-add so the dictionary key matches the new GameObject name.
                    BaseEntity entity = GetEntity(entType, entCurrentName);
                    RemoveEntity(entType, entCurrentName);
                    entity.name = entNewName;
                    AddEntity(entity);
                }
            }
        }

#endregion //entityDB management

#region messaging

        public static void SendMessage(string addresseeType, string addresseeName, EntityMessage msg, object data = null, float delay = 0f, int nAttempt = 0)
        {
            // se bisogna dare un delay al messaggio..lo bufferizzo e lo spedisco automaticamente grazie all'update loop che c'è in EntityDB su tutti i buffer
            if (delay > 0f)
            {
                m_delayedMessages.Add(new DelayedMessage(addresseeType, addresseeName, msg, data, delay));
                return;
            }

            // spedisco il messaggio 
            if (addresseeType == EntityType.BROADCAST)
            {
                foreach (KeyValuePair<string, Dictionary<string, BaseEntity>> entsOfAType in m_entities)
                {
                    foreach (KeyValuePair<string, BaseEntity> entOfAType in entsOfAType.Value)
                    {
                        entOfAType.Value.DeliverMessage(msg, data, delay);
                    }
                }
                return;
            }

            // manda il messaggio a tutte le entità del tipo indicato..non specifica il nome
            if (addresseeName == string.Empty)
            {
                // trova tutte le entità che rispondono ai requisiti
                Dictionary<string, BaseEntity> entities = GetEntities(addresseeType);
                // An unknown type is retried after 0.1 s; a known type with no entities gets
                // nothing and no retry.
                if (entities != null)
                {
                    foreach (KeyValuePair<string, BaseEntity> entityPair in entities)
                    {
                        entityPair.Value.DeliverMessage(msg, data, delay);
                    }
                }
                // se non l'ho trovata... può essere che non sia ancora stata creata..risendo comunque il messaggio con delay==0.1
                else
                {
                    m_delayedMessages.Add(new DelayedMessage(addresseeType, addresseeName, msg, data, 0.1f, nAttempt));
                }
                return;

            }

            // spedisce un messaggio all'oggetto "addresseeName" indipendentemente dal suo tipo base..non specifica il tipo
            if (addresseeType == string.Empty)
            {
                BaseEntity entity = GetEntity(addresseeType, addresseeName);
                if (entity != null)
                {
                    entity.DeliverMessage(msg, data, delay);
                }
                // se non l'ho trovata... può essere che non sia ancora stata creata..risendo comunque il messaggio con delay==0.1
                else
                {
                    m_delayedMessages.Add(new DelayedMessage(addresseeType, addresseeName, msg, data, 0.1f, nAttempt));
                }

                return;
            }

            // caso ottimale che va usato nelle chiamate ottimizzate..trova un oggetto specifico di un certo tipo
            BaseEntity specificEntity = EntityDB.GetEntity(addresseeType, addresseeName);
            // Unity object truthiness: an entity whose GameObject was destroyed but is still
            // registered counts as missing and is retried.
            if (specificEntity)
            {
                specificEntity.DeliverMessage(msg, data, delay);
            }
            // se non l'ho trovata... può essere che non sia ancora stata creata..risendo comunque il messaggio con delay==0.1
            else
            {
                m_delayedMessages.Add(new DelayedMessage(addresseeType, addresseeName, msg, data, 0.1f, nAttempt));
            }
        }

        public static void RemoveMessage(EntityMessage msg, string addresseeType = "", string addresseeName = "")
        {
            // Erase-all clears the queue; the loop below then finds nothing to match.
            if (msg == EntityMessage.ENTITYDB_EraseAllMessages)
            {
                m_delayedMessages.Clear();
            }

            for (int i = 0; i < m_delayedMessages.Count; i++)
            {
                if (m_delayedMessages[i].m_message == msg)
                {
                    // Empty type or name act as wildcards when filtering queued messages.
                    if (m_delayedMessages[i].m_addresseeType == addresseeType || addresseeType == string.Empty)
                    {
                        if (m_delayedMessages[i].m_addresseeName == addresseeName || addresseeName == string.Empty)
                        {
                            m_delayedMessages.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
    }
    #endregion //messaging

    public class DelayedMessage
    {
        /// <summary>
        /// Static and shared by all delayed messages; it is compared with m_nAttempt before each
        /// resend.
        /// </summary>
        public static int   maxAttempts = 20;
        public string           m_addresseeType;
        public string           m_addresseeName;
        public EntityMessage    m_message;
        public float            m_delay;
        public int              m_nAttempt;
        public object           m_data;

        public DelayedMessage(string addresseeType, string addresseeName, EntityMessage msg, object data = null, float delay = 0.0f, int nAttempt = 0)
        {
            Init(addresseeType, addresseeName, msg, data, delay, nAttempt);
        }

        public void Init(string addresseeType, string addresseeName, EntityMessage msg, object data = null, float delay = 0.0f, int nAttempt = 0)
        {
            m_addresseeType = addresseeType;
            m_addresseeName = addresseeName;
            m_message = msg;
            m_data = data;
            m_delay = delay;
            m_nAttempt = nAttempt;
        }
    }

}
