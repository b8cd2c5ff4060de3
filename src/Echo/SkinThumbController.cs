using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	/// <summary>
	/// Skin thumbnail of the garage (on a Button with an Image): shows its skin's colour, and a tap
	/// emits "kChangeCarSkinInGarage" with the skin. Without a skin it is blank and not tappable.
	/// </summary>
	public class SkinThumbController : MonoBehaviour
	{
		private SkinManifest m_skin;

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		public void InitSkin(SkinManifest _skin)
		{
			m_skin = _skin;
			GetComponent<Image>().color = _skin != null ? _skin.DefaultColor : Color.clear;
			GetComponent<Button>().interactable = _skin != null;
		}

		void OnClick()
		{
			if (m_skin != null)
			{
				EchoSignalManager.Instance.EmitSignal<SkinManifest>("kChangeCarSkinInGarage", m_skin);
			}
		}
	}
}
