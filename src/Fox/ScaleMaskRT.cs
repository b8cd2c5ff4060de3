/*
 * Sets this object's local x scale to the width of ParentRect's rect, at Start and, when
 * UpdateEveryFrame is set, every frame; y and z keep their values.
 */
using VelvaLia;
using UnityEngine;


namespace Fox{
    public class ScaleMaskRT : MonoBehaviour {

        public RectTransform ParentRect;
        public bool UpdateEveryFrame = false;
        public float Scaler;
        
        void Start() {

            Scaler = 1f;
            SetScale();
        }

        void Update() {

            if (UpdateEveryFrame)
                SetScale();
        }

        private void SetScale() {

            Rect rect = ParentRect.rect;

            Vector3 s = transform.localScale;
            s.x = rect.width;
            transform.localScale = s;
        }

    }

} // close namespace
