/*
 * Shows an integer on a TextMesh as a vertical column of characters, one per line. The text is
 * moved to a preset local position chosen by its character count.
 */
using UnityEngine;

public class MeterMarker : MonoBehaviour {

    public TextMesh m_textMesh;
    public Vector3[] m_position = new Vector3[7];

	public void SetMileMark( int _value ) {
        string _text = _value.ToString();

        // The count is clamped to 0–6, so m_position needs seven entries. A minus sign counts as a
        // character.
        int _count = Mathf.Clamp( _text.Length, 0, 6 );
        m_textMesh.transform.localPosition = m_position[ _count ];

		switch ( _text.Length ) {
		    case 0:
			    m_textMesh.text = string.Empty;
			    break;
		    case 1:
			    m_textMesh.text = _text;
			    break;
		    case 2:
			    m_textMesh.text = string.Format("{0}\n{1}", _text[0], _text[1]);
			    break;
		    case 3:
			    m_textMesh.text = string.Format("{0}\n{1}\n{2}", _text[0], _text[1], _text[2]);
			    break;
		    case 4:
			    // Example: 1234 uses position index 4 and shows "1\n2\n3\n4".
			    m_textMesh.text = string.Format("{0}\n{1}\n{2}\n{3}", _text[0], _text[1], _text[2], _text[3]);
			    break;
		    case 5:
			    m_textMesh.text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}", _text[0], _text[1], _text[2], _text[3], _text[4]);
			    break;
		    default:
			    // Only the first six characters are shown, so 1234567 displays as 123456.
			    m_textMesh.text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}", _text[0], _text[1], _text[2], _text[3], _text[4], _text[5]);
			    break;
		}
	}
}
