using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent (typeof(Image), typeof(Selectable), typeof(EventTrigger))]
public class MyButton : MonoBehaviour
{
    // PUNTA A QUESTO SCRIPT TUTTI I NOSTRI BOTTONI, DOVUNQUE
    // Identifica un tasto generico. Può essere in una UI, in posizione fissa, 
    // etc. Lo script appella il DELIVERMESSAGE del sistema generico di EntityDB
    // tutte le voci sono liberamente dedicati all'impiego che dovranno ricevere

    public  Calrano.ButtonId     m_buttonId;
    public  int                     m_id;


    public  Calrano.BaseEntity   m_entityToNotify;




    void Start()
    {	
    }

    void Update()
    {
    }



    /// <summary>
    /// Plays the click sound and sends UI_Click with this component as data; with no entity set it
    /// is sent to "BROADCAST".
    /// </summary>
    public virtual void Callback_Down()
    {
        Debug.Log("Down " + name);

        // suoni
        Calrano.InputManager.PlaySound(Calrano.InputSound.Click);

        // prepara il messaggio
        string entityName = Calrano.EntityType.BROADCAST;
        if (m_entityToNotify != null)
            entityName = m_entityToNotify.GetType().Name;

        // invia il messaggio
        Calrano.EntityDB.SendMessage(entityName, string.Empty, Calrano.EntityMessage.UI_Click, this);
    }
}
