/*
 * Fades the UI panels in and out. Start pairs each object with a UIobjectState. GENERIC_Show and
 * GENERIC_Hide messages pick a state by the UIobjectID in their data and set its fading direction.
 * Update then moves each fading alpha until it reaches 0 or 1.
 */
using UnityEngine;

namespace Calrano
{
    /// <summary>
    /// Shows and hides the UI objects named by UIobjectID, fading their CanvasGroup in and out
    /// over UIobjectState.fadeDuration.
    /// </summary>
    public class UImanager : BaseEntity
    {
        public GameObject[]     m_UIobjects;                                        // gli oggetti dell'UI, nell'ordine di UIobjectID

        private UIobjectState[] m_UIobjectStates;


        void Start()
        {
            InitializeEntity();

            // The states exist only after Start, so Show and Hide need Start to have run first;
            // index i matches both m_UIobjects and UIobjectID.
            m_UIobjectStates = new UIobjectState[m_UIobjects.Length];
            for (int i = 0; i < m_UIobjects.Length; i++)
                m_UIobjectStates[i] = new UIobjectState(m_UIobjects[i], true);
        }


        void Update()
        {
            // fa avanzare i fade in corso
            foreach (UIobjectState state in m_UIobjectStates)
            {
                // A value of 1 fades in, -1 fades out and 0 is idle.
                if (state.m_fadingState == 0) continue;

                // Each frame moves alpha by deltaTime / fadeDuration in the fading direction. The
                // clamp makes it land exactly on 0 or 1, so the checks below can end the fade.
                float alpha = Mathf.Clamp(state.m_group.alpha + state.m_fadingState * Time.deltaTime / UIobjectState.fadeDuration, 0f, 1f);
                state.m_group.alpha = alpha;

                if (alpha == 0f && state.m_bDeactivateWhenFaded)
                    state.m_gameObject.SetActive(false);
                if (alpha == 0f || alpha == 1f)
                    state.m_fadingState = 0;
            }
        }


        public override void DeliverMessage(EntityMessage msg, object data = null, float delay = 0f)
        {
            switch (msg)
            {
                case EntityMessage.GENERIC_Show:
                    // The data carries the UIobjectID; null data throws on the unboxing cast.
                    Show(m_UIobjectStates[(int)(UIobjectID)data]);
                    break;


                case EntityMessage.GENERIC_Hide:
                    Hide(m_UIobjectStates[(int)(UIobjectID)data]);
                    break;


                default:
                    // Every other message gets BaseEntity's handling.
                    base.DeliverMessage(msg, data, delay);
                    break;
            }
        }


        void Show(UIobjectState state)
        {
            // un oggetto spento riparte trasparente; senza CanvasGroup compare subito
            if (state.m_group != null && !state.m_gameObject.activeSelf)
                state.m_group.alpha = 0f;

            state.m_gameObject.SetActive(true);
            // A Show during a fade-out finds the object still active, so the fade reverses from
            // the current alpha.
            state.m_fadingState = (state.m_group != null) ? 1 : 0;
        }


        void Hide(UIobjectState state)
        {
            // senza CanvasGroup sparisce subito
            if (state.m_group == null)
                state.m_gameObject.SetActive(false);
            else
                state.m_fadingState = -1;
        }
    }
}
