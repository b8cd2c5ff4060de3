using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Debug menu (MonoBehaviour on the debug-menu prefab, beside an FPSDisplay): creates the car,
	/// energy, fodder and game config pages and draws, in debug builds, a button per page and the
	/// open page below them.
	/// </summary>
	public class DebugMenu : MonoBehaviour
	{
		[SerializeField]
		private float m_pageTop = 60f;

		private List<DebugMenuPage> m_pages = new List<DebugMenuPage>();
		private DebugMenuPage m_openPage;

		void Start()
		{
			m_pages.Add(new DebugMenuCarPage(this, "Car"));
			m_pages.Add(new DebugMenuEnergyPage(this, "Energy"));
			m_pages.Add(new DebugMenuFodderPage(this, "Fodder"));
			m_pages.Add(new DebugMenuGameConfigPage(this, "Game Config"));

			for (int i = 0; i < m_pages.Count; i++)
			{
				m_pages[i].SetupRect(20f, m_pageTop, Screen.width - 40f, Screen.height - m_pageTop - 20f, 0);
			}
		}

		void OnGUI()
		{
			if (!Debug.isDebugBuild)
				return;

			// A page's button opens it; the open page's button closes it.
			GUILayout.BeginHorizontal();
			for (int i = 0; i < m_pages.Count; i++)
			{
				if (GUILayout.Button(m_pages[i].Name))
				{
					m_openPage = m_openPage == m_pages[i] ? null : m_pages[i];
				}
			}
			GUILayout.EndHorizontal();

			if (m_openPage != null)
			{
				m_openPage.UpdateRect(Screen.width - 40f);
				GUILayout.BeginArea(m_openPage.Rect);
				m_openPage.OnGUI();
				GUILayout.EndArea();
			}
		}
	}
}
