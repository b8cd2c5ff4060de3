/*
 * Sets a RectTransform's width on every late update, in the editor too, by linear interpolation
 * between MinWidth and MaxWidth using the 0–1 Value.
 */
using UnityEngine;

namespace Echo
{
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class WidthSlider : MonoBehaviour 
	{
		public float MinWidth = 0;
		public float MaxWidth = 100.0f;
		[Range(0.0f, 1.0f)]
		public float Value = 1.0f;

		void LateUpdate () 
		{
			RectTransform rectTransform = transform as RectTransform;

			//Lerp between value and width
			float width = (MaxWidth - MinWidth) * Value + MinWidth;
			// Value 0.5 with widths 0 and 100 gives 50; the height is left unchanged.
			rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
		}
	}
}
