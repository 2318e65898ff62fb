using UnityEngine;
using UnityEngine.Events;
using Calrano;

namespace Calrano
{
    /*
        QUESTA COMPONENTE SERVE PERCHE' IN SHADERED/HAND GLASSES VOLEVO ADOTTARE UN APPROCCIO IBRIDO AL TRACKING DELLA CAMERA
        PER PERMETTERE ALL'UTENTE DI MUOVERSI SENZA DOVER ATTRAVERSARE TUTTO IL CAMPO DI GIOCO
        CON QUESTA COMPONENTE IL CAMPO DI GIOCO SEGUE LO SGUARDO DELL'UTENTE
        IN PRATICA LA POISIZONE E LA ROTAZIONE Y DELLA CAMERA LOCALE ALLA SCENA SONO SOVRASCRITTE DAL COMPORTAMENTO INDICATO QUA
    */
    public class CameraFollower : MonoBehaviour
    {

        /// <summary>
        /// Hysteresis upper bound in degrees; following starts above this and stops only under 2°,
        /// so the area does not jitter near the edge.
        /// </summary>
        public float                    m_angleMaxTolerance = 20.0f;        // se la camera guarda a 20° dalla direzione media delle camere... inizia a ruotare la scena

        ///////////////////////////////////////
        // PRIVATE
        private float                   m_angle;                            // gradi della direzione media della camera
        private bool                    m_following;                        // indica se la camera sta ancora ruotando..le si imposta vero se l'angolo tra la direzione media e quella attuale è più alto di $m_angleMaxTolerance
        

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Reads local yaw, so only rotation about Y drives the follow; pitch and roll never
            // move the play area.
            float   currentAngle = Camera.main.transform.localEulerAngles.y;
            // Difference between the gaze and the stored mean direction, passed to
            // Utils.RemapRotation before it is compared with any threshold.
            float   remappedAngle = Utils.RemapRotation(currentAngle - m_angle);
            if (m_following)
            {
                // sta ancora ruotando...tiro dritto..quando l'angolo fra la camera e la roto rientra entro i 2°...smetto di ruotare
                if(Mathf.Abs(remappedAngle) < 2.0f)
                {
                    m_following = false;
                }
                else
                {
                    // Proportional step: the angle closes 2 x deltaTime of the remaining gap each
                    // frame, e.g. a 30° gap at 60 fps moves 1° in the first frame, so the turn
                    // slows as it nears the gaze.
                    m_angle += 2.0f * Time.deltaTime * remappedAngle;
                    transform.localEulerAngles = m_angle * Vector3.up;
                }
            }
            else
            {
                // se l'incremento tra la camera e la roto è maggiore della soglia limite..inizio a ruotare
                if (Mathf.Abs(remappedAngle) > m_angleMaxTolerance)
                    m_following = true;
            }
        }
    }
}
