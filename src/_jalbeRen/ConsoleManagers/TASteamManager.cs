using UnityEngine;
using _jalbeRen.TACoreUtils.Core;
using _jalbeRen.TACoreUtils.Achievements;
using Steamworks;
using _jalbeRen.TACoreUtils.InputManager;

namespace _jalbeRen.ConsoleManagers
{
	/// <summary>
	/// This class is to manage all the input logic in the game, use the "TA Input Manager" prefab to use the input logic, and ignore this class.
	/// </summary>
	public class TASteamManager : MonoBehaviour
	{
		[SerializeField]
		protected GameObject m_inputPrefab;

		[SerializeField]
		protected GameObject m_jalvatecInputPrefab;

		/// <summary>
		/// Spawns each assigned input prefab at the world origin; an unassigned prefab is skipped,
		/// so either field may be left empty.
		/// </summary>
		protected void Awake()
		{
			if (m_inputPrefab != null)
			{
				GameObject go = Instantiate(m_inputPrefab);
				go.transform.position = Vector3.zero;
				// Instantiate appends "(Clone)" to the name, so the prefab's own name is restored
				// on the instance.
				go.transform.name = m_inputPrefab.name;
			}
			if (m_jalvatecInputPrefab != null)
			{
				GameObject go = Instantiate(m_jalvatecInputPrefab);
				go.transform.position = Vector3.zero;
				go.transform.name = m_jalvatecInputPrefab.name;
			}
		}
	}
}
