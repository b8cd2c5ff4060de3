/*
 * Animates a transient label that shows a message or a score change, then destroys its own
 * GameObject. Each call resets the scale, sets the text and color, and builds a DOTween sequence.
 * The sequence moves the label 100 units up with a random sideways drift, punches its scale, and
 * fades it out. The integer overload picks a color from ascending thresholds. It keeps the value
 * so that, when the fade finishes, it emits "kUpdateScoreNow" before destroying the object. The
 * string overload always uses the lowest threshold color and emits nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using VelvaLia;

namespace Echo
{
    public class HudFlyUpText : MonoBehaviour
    {
        public Text m_text;
        public float m_flyupDuration = 1;
        public Ease m_ease = Ease.Linear;

        #region Colors
        /// <summary>
        /// Ascending score limits and their colors, read by the integer overload of FlyUpText.
        /// </summary>
        [Header( "Color thresholds" )]
        public int m_threshhold0 = 10;
        public Color m_threshhold0Color = Color.white;
        public int m_threshhold1 = 25;
        public Color m_threshhold1Color = Color.green;
        public int m_threshhold2 = 75;
        public Color m_threshhold2Color = Color.yellow;
        public int m_threshhold3 = 100;
        public Color m_threshhold3Color = Color.red;
        #endregion

        /// <summary>
        /// Set by the integer FlyUpText and read later in Cleanup, after the tween has finished.
        /// </summary>
        private int m_deltaScore;

        public void FlyUpText(string text)
        {
            // Resets the scale so the punch tween starts from normal size.
            transform.localScale = Vector3.one;

            // Zeroes both offsets of the UIManager singleton's RectTransform, so its edges sit
            // exactly on its anchors.
            RectTransform rt = UIManager.singleton.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            m_text.text = text;
            m_text.color = m_threshhold0Color;

            Vector3 endPos = transform.localPosition;
            endPos.y += 100f;
            // Random horizontal drift of up to 50 units either way, so labels spawned together
            // spread apart.
            endPos.x += Random.Range( -50.0f, 50.0f );

            // Timeline: the move takes 0–0.2 s, the punch 0–0.4 s, and the fade 0.3–0.55 s. The
            // object is destroyed when the fade ends.
            Sequence seq = DOTween.Sequence();
            seq.Insert(0f, transform.DOLocalMove(endPos, 0.2f, false));
            seq.Insert(0f, transform.DOPunchScale(new Vector3(1, 1, 1), 0.4f));
            seq.Insert(0.3f, m_text.DOFade(0f, 0.25f).OnComplete(
                delegate ()
                {
                    Destroy(gameObject);
                }));
            seq.Play();
        }

        public void FlyUpText(int _deltaScore)
        {
            m_deltaScore = _deltaScore;     // used in the callback for updating score

            transform.localScale = Vector3.one;

            RectTransform rt = UIManager.singleton.GetComponent<RectTransform>();
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            m_text.text = _deltaScore.ToString();

            // The first limit the value is below picks the color. With the defaults, 5 is white,
            // 20 is green, 30 is yellow, and 75 or more is red. Negative values fall into the
            // white band.
            if (_deltaScore < m_threshhold0)
            {
                m_text.color = m_threshhold0Color;
            }
            else if (_deltaScore < m_threshhold1)
            {
                m_text.color = m_threshhold1Color;
            }
            else if (_deltaScore < m_threshhold2)
            {
                m_text.color = m_threshhold2Color;
            }
            else
            {
                m_text.color = m_threshhold3Color;
            }


            Vector3 endPos = transform.localPosition;
            endPos.y += 100f;
            endPos.x += Random.Range( -50.0f, 50.0f );

            Sequence seq = DOTween.Sequence();
            seq.Insert(0f, transform.DOLocalMove(endPos, 0.2f, false));
            seq.Insert(0f, transform.DOPunchScale(new Vector3(1, 1, 1), 0.4f));
            // Cleanup runs at the end of the fade, about 0.55 s after the call.
            seq.Insert(0.3f, m_text.DOFade(0f, 0.25f).OnComplete( Cleanup ));
            seq.Play();
        }

        /// <summary>
        /// Emits the stored delta so the score updates as the label disappears, then destroys the
        /// label.
        /// </summary>
        private void Cleanup()
        {
            EchoSignalManager.Instance.EmitSignal<int>("kUpdateScoreNow", m_deltaScore);
            Destroy(gameObject);
        }

    }
}
