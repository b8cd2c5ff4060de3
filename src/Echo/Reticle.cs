/*
 * Places a UI reticle over the current target on screen and steps it through sprite stages while
 * the player car has line of sight to that target. A raycast refreshes line of sight every
 * m_losRefreshInterval seconds. With line of sight the stage timer fills and advances; without it
 * the timer drains and steps back. Nothing runs while the player car or target is missing.
 * m_stages must be non-empty, with an Image and RectTransform on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.Collections.Generic;
using VelvaLia.Extentions;
using VelvaLia.Math;

namespace Echo
{
    public class Reticle : MonoBehaviour
    {
        [SerializeField] float m_range = 50;

        [System.Serializable]
        class Stage
        {
            public Sprite sprite;
            public float duration;
        }

        bool m_hasLos;
        /// <summary>
        /// Zero or less refreshes line of sight every frame.
        /// </summary>
        [SerializeField] float m_losRefreshInterval;
        float m_losRefreshTimer;
        [SerializeField] List<Stage> m_stages;
        float m_stageTimer;
        int m_currStage;

        private void Update()
        {
            if(EchoServiceLocator.singleton.PlayerCar == null ||
                EchoServiceLocator.singleton.Target == null) { return; }

            UpdateLos();
            UpdateStage();
            UpdateReticlePos();
        }

        void UpdateLos()
        {
            m_losRefreshTimer -= Time.deltaTime;
            if (m_losRefreshTimer <= 0)
            {
                Vector3 rayOrigin = EchoServiceLocator.singleton.PlayerCar.gameObject.GetColliderPosition();
                Vector3 rayTarget = EchoServiceLocator.singleton.Target.GetColliderPosition();
                Vector3 rayDir = rayTarget - rayOrigin;
                rayDir.Normalize();

                m_hasLos = false;
                RaycastHit hit;
                // The ray only hits AiCar-layer colliders, so line of sight holds when the first
                // one hit within m_range belongs to the target object itself.
                if (Physics.Raycast(rayOrigin, rayDir, out hit, m_range, LayerMask.GetMask(ePhysicsLayerName.AiCar.ToString())))
                {
                    m_hasLos = hit.collider.gameObject.GetInstanceID() == EchoServiceLocator.singleton.Target.GetInstanceID();
                }

                m_losRefreshTimer = m_losRefreshInterval;
            }
        }

        void UpdateStage()
        {
            if (m_hasLos)
            {
                m_stageTimer += Time.deltaTime;
                // Clamping makes the equality check below exact; on the last stage, the timer
                // stays at its full duration.
                if (m_stageTimer > m_stages[m_currStage].duration)
                {
                    m_stageTimer = m_stages[m_currStage].duration;
                }

                // Advance to next state if we can.
                if (m_currStage < m_stages.Count - 1 && m_stageTimer == m_stages[m_currStage].duration)
                {
                    m_stageTimer = 0;
                    ++m_currStage;
                    GetComponent<Image>().sprite = m_stages[m_currStage].sprite;
                }
            }
            else
            {
                m_stageTimer -= Time.deltaTime;
                if (m_stageTimer < 0)
                {
                    m_stageTimer = 0;
                }

                // Revert to previous state if we can.
                if (m_currStage > 0 && m_stageTimer == 0)
                {
                    // Reverting refills the timer with the duration of the stage being entered.
                    --m_currStage;
                    m_stageTimer = m_stages[m_currStage].duration;
                    GetComponent<Image>().sprite = m_stages[m_currStage].sprite;
                }
            }
        }

        void UpdateReticlePos()
        {
            if (Camera.main == null) { return; }

            Vector3 currPos = EchoServiceLocator.singleton.Target.GetColliderPosition();
            Vector3 screenPos = Camera.main.WorldToScreenPoint(currPos);
            // Depth is dropped, so only the screen pixel position is used.
            Vector3 finalPos = new Vector3(screenPos.x, screenPos.y, 0);
            GetComponent<RectTransform>().position = finalPos;
        }
    }
}
