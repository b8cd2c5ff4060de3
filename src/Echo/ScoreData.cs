using UnityEngine;
using VelvaLia;

namespace Echo
{
public class ScoreData : MonoBehaviour 
{

    [SerializeField]
    [Header("On Destory")]
    private int m_onDestoryPoints;
    [SerializeField]
    private int m_onDestoryExp;

	private float adjustment = 1f;

	// non adjusted score amount
	public int OnDestroyPointsNonAdjusted
	{
		get { return m_onDestoryPoints; }
	}

    public int OnDestroyPoints
    {
        // Adjusted points are truncated, so 15 points at 1.5 give 22.
        get { return (int)(m_onDestoryPoints * adjustment); }
    }
    
    public int OnDestroyExp
    {
        get { return m_onDestoryExp; }
    }

	// used by shockwave AND possibly frenzy to adjust the on destroy value
	public float SetAdjustment
	{
		set
		{
			// Zero and negative values are ignored, keeping the last positive adjustment.
			if(value > 0)
			{
				adjustment = value;
			}
		}
	}
}
}
