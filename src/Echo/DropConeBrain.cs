/*
 * Emits "kDropConeComplete" with this cone exactly once: when LobComplete is called or, failing
 * that, when the cone is destroyed. On destruction it also disposes of the spline object used by
 * its SKSplineAnimator.
 */
using UnityEngine;
using SplineKitPro;

namespace Echo
{
    public class DropConeBrain : MonoBehaviour
    {
        /// <summary>
        /// Shared guard between LobComplete and OnDestroy, so the car that dropped the cone hears
        /// about it only once.
        /// </summary>
        private bool m_lobCompleted;
        void OnDestroy()
        {
            SKSplineAnimator anim = GetComponent<SKSplineAnimator>();
            if (anim != null && anim.Spline != null)
            {
                VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(anim.Spline.gameObject, 0f);
            }
            if (!m_lobCompleted)
            {			// tell the car that dropped this cone we're done
                EchoSignalManager.Instance.EmitSignal<GameObject>("kDropConeComplete", gameObject);

            }
        }

        public void LobComplete()
        {
            if (!m_lobCompleted)
            {
                EchoSignalManager.Instance.EmitSignal<GameObject>("kDropConeComplete", gameObject);
                m_lobCompleted = true;
            }
        }

    }
}
