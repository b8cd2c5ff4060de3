using UnityEngine;

namespace VelvaLia.Authentication
{
	/// <summary>
	/// Player sign-in service, held by the service locator. The game uses none of its members;
	/// sign-in itself runs through the social manager.
	/// </summary>
	public class TaldevanAuthenticationManager : MonoBehaviour
	{
	}
}
