/*
 * Sweeps the curved-world shader bend back and forth while the player car is active. Each frame,
 * the hill and curve values move by their deltas toward +Max, reverse on reaching it, and head
 * back toward -Max. From the third unpaused frame onward, the two values are written to
 * CurvedWorld_Controller as bend X and bend Y.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace Echo
{
public class BenderRTController : MonoBehaviour
{
    /// <summary>
    /// The Max values are the turning points of each sweep, and the Delta values are the step
    /// applied per frame. All four default to 0, which leaves the bend at 0 unless they are set.
    /// </summary>
    public float    MaxCurvature    = 0f;
    public float    MovingCurveDelta= 0f;
    public float    MaxHill         = 0f;
    public float    MovingHillDelta = 0f;
    private float   m_curveVal      = 0f;
    private float   m_hillVal       = 0f;
    private int     m_curveDir      = 1;
    private int     m_hillDir       = 1;
    private bool    m_paused        = false;
    private int     m_frames        = 0;

    public bool Pause
    {
        get { return m_paused;  }
        set { m_paused = value; }
    }

    void Start() {
        m_frames = 0;
    }

    void Update()
    {
        if( m_paused || !EchoServiceLocator.singleton.PlayerCar.gameObject.activeInHierarchy )
            return;

        // Steps are scaled by Time.timeScale, not deltaTime, so a value advances once per frame.
        // For example, MaxHill 10 and delta 0.5 take 20 frames at timeScale 1 to go from 0 to 10,
        // then turn downward.
        if( m_hillDir == 1 ) {
            m_hillVal +=MovingHillDelta * Time.timeScale;
            if( m_hillVal >= MaxHill )
                m_hillDir = -1;
        } else {
            m_hillVal -=MovingHillDelta* Time.timeScale;
            if( m_hillVal <= -MaxHill )
                m_hillDir = 1;
        }

        if( m_curveDir == 1 ) {
            m_curveVal +=MovingCurveDelta * Time.timeScale;
            if( m_curveVal >= MaxCurvature )
                m_curveDir = -1;
        } else {
            m_curveVal -=MovingCurveDelta * Time.timeScale;
            if( m_curveVal <= -MaxCurvature )
                m_curveDir = 1;
        }

        // The values still accumulate on the first two frames, but nothing is written to the
        // controller until m_frames has passed 1.
        if( m_frames++ > 1 ) {
            CurvedWorld_Controller.get._V_CW_Bend_X = m_hillVal;
            CurvedWorld_Controller.get._V_CW_Bend_Y = m_curveVal;
        }        
    }
}
}
