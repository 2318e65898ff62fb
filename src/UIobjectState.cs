using UnityEngine;

namespace Calrano
{
	public class UIobjectState
	{
		// L'effetto di fade dipende dalla durata del fade, che è un valore di progetto
		public static float fadeDuration = 0.25f;
		

		
		// identificativo dell'oggetto nella gerarchia di Unity
		public GameObject	m_gameObject;
		
		public int			m_fadingState;
		
		// se soddisfatta la gerarchia di Unity assegna un riferimento al componente CanvasGroup
		public CanvasGroup	m_group;

		public bool         m_bDeactivateWhenFaded = true;

		/// <summary>
		/// m_group stays null if obj is null or has no CanvasGroup.
		/// </summary>
		public UIobjectState(GameObject obj, bool DeactivateWhenFaded)
		{
			m_gameObject = obj;
			m_bDeactivateWhenFaded = DeactivateWhenFaded;

			if (m_gameObject)
				m_group = m_gameObject.GetComponent<CanvasGroup>();
		}
	}
}
