/*
 * A Unity asset, created from the Inventory/Experience Table menu, that holds an editor-set list
 * of experience amounts, each paired with a reward string. ExpTable returns that list itself, not
 * a copy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	[CreateAssetMenu(fileName = "_ExpTable", menuName = "Inventory/Experience Table", order = 2)]
	public class ExperienceTable : ScriptableObject
	{
	    [System.Serializable]
		public struct ExperienceItem
		{
			public int		amount;
			public string 	reward;
		}

		/// <summary>
		/// The required experience levels.
		/// </summary>
	    [SerializeField]
	    private List<ExperienceItem> m_experienceTable;

	    public List<ExperienceItem> ExpTable { get { return m_experienceTable; } }
	}
}
