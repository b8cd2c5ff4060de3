using UnityEngine;

public class LineAnimScript : MonoBehaviour
{

    public Color startColor;
    public Color endColor;

    private LineRenderer m_lineRender;

    // Use this for initialization
    void Start()
    {
        m_lineRender = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Reapplies the colours every frame so animated field values take effect.
        m_lineRender.SetColors(startColor, endColor);
    }
}
