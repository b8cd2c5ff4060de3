/*
 * Controls one car model in the garage lineup and a larger display copy that Init clones from it.
 * Skin, colour and gray state are applied to the materials of this object's renderers through the
 * "_Grey" and "_Color" properties, then forwarded to the copy. The copy's own private
 * m_selectedVersion is never set, so forwarding stops there. SelectMe and DeselectMe show or hide
 * the copy, with a scale-in tween and a spin.
 */
using VelvaLia;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Echo
{
    public class GarageCarController2 : MonoBehaviour
    {
        /// <summary>
        /// Set to 0 in Awake.
        /// </summary>
        public int                      m_skinIndex     = 0;
        public float                    m_lineupScaleTweak = 1;
        public Vector3                  m_lineupOffset  = Vector3.zero;
        
        public float                    m_selectedScaleTweak = 1;
        public Vector3                  m_selectOffset  = Vector3.zero;
        public Vector3                  m_selectedScale;
        
        /// <summary>
        /// Awake collects the Renderer of each of these objects into m_renderers; objects without a
        /// Renderer are skipped.
        /// </summary>
        public List<GameObject>         m_colorizableStuff = new List<GameObject>();
        public List<Renderer>           m_renderers = new List<Renderer>();

        public bool                     CarIsGrey = false;
        public bool                     OnlyReskinBody = false;

        private bool                    m_spin = false;
        private Vector3                 m_startLocalPosition;
        private GameObject              m_selectedVersion;

        public Color                    SkinColor;
        public SkinManifest             Skin;

        public bool Spin { set { m_spin = value; } }

        private void Awake()
        {
            m_startLocalPosition = transform.localPosition;

            for (int a = 0; a < m_colorizableStuff.Count; a++)
            {
                Renderer r = m_colorizableStuff[a].GetComponent<Renderer>();
                if(r != null)
                {
                    m_renderers.Add(r);
                }
            }

            m_skinIndex = 0;
        }

        /// <summary>
        /// The spin is only turned on for the large copy, at 30 degrees per second about negative
        /// Y.
        /// </summary>
        private void Update()
        {
            if (m_spin)
            {
                transform.Rotate(new Vector3(0, -30, 0) * Time.deltaTime);
            }
        }

        /// <summary>
        /// Sets up the lineup model first: white colour, -135° Y, the offset, and a uniform scale
        /// such as 8 × 1 = 8. It then clones this object, and resets the clone's parent, position,
        /// scale (for example 18 × tweak) and rotation before hiding it.
        /// </summary>
        public void Init(Transform _selectedParent, float _lineupScale, float _selectScale)
        {
            SkinColor = Color.white;

            // Set Lineup Scale
            transform.eulerAngles = new Vector3(0, -135, 0);

            transform.localPosition += m_lineupOffset;
            transform.localScale = new Vector3(_lineupScale*m_lineupScaleTweak, _lineupScale*m_lineupScaleTweak, _lineupScale*m_lineupScaleTweak);



            // Instantiate Selected Version
            m_selectedVersion = Instantiate(gameObject);
            m_selectedVersion.transform.SetParent(_selectedParent);
            m_selectedVersion.transform.localPosition = m_selectOffset;
            m_selectedScale = new Vector3(_selectScale * m_selectedScaleTweak, _selectScale * m_selectedScaleTweak, _selectScale * m_selectedScaleTweak);
            m_selectedVersion.transform.localScale = m_selectedScale;
            m_selectedVersion.transform.localRotation = Quaternion.identity;
            m_selectedVersion.SetActive(false);
        }

        public void SelectMe()
        {
            // Kills any scale tween with this controller's id so repeated selections do not stack
            // tweens.
            DOTween.Kill(GetInstanceID());

            m_selectedVersion.SetActive(true);
            m_selectedVersion.transform.localScale = Vector3.zero;
            // The copy grows from zero to its full scale over 0.25 seconds.
            m_selectedVersion.transform.DOScale(m_selectedScale, 0.25f).SetId(GetInstanceID());

            GarageCarController2 selectedCarController = m_selectedVersion.GetComponent<GarageCarController2>();
            selectedCarController.Spin = true;
        }

        public void DeselectMe()
        {
            m_selectedVersion.SetActive(false);
            

            GarageCarController2 selectedCarController = m_selectedVersion.GetComponent<GarageCarController2>();
            selectedCarController.Spin = false;
        }

        /// <summary>
        /// Sets the gray flag and reapplies materials on both this model and its copy, if there is
        /// one.
        /// </summary>
        public void MakeCarGray()
        {
            CarIsGrey = true;

            ApplyColorChange();

            if(m_selectedVersion != null)
            {
                GarageCarController2 selectedCarController = m_selectedVersion.GetComponent<GarageCarController2>();
                selectedCarController.CarIsGrey = true;

                selectedCarController.ApplyColorChange();
            }
        }

        public void MakeCarColorful()
        {
            CarIsGrey = false;

            ApplyColorChange();

            if(m_selectedVersion != null)
            {
                GarageCarController2 selectedCarController = m_selectedVersion.GetComponent<GarageCarController2>();
                selectedCarController.CarIsGrey = false;

                selectedCarController.ApplyColorChange();
            }

        }

        /// <summary>
        /// A null skin is stored but nothing else happens. With OnlyReskinBody, only the first
        /// renderer gets the skin material. Gray and colour are reapplied because the new material
        /// does not carry the earlier values.
        /// </summary>
        public void ChangeSkin(SkinManifest _skin)
        {
            Skin = _skin;

            if (_skin != null)
            {
                
                if (OnlyReskinBody)
                {
                    m_renderers[0].material = _skin.GarageSkin;
                }
                else
                {
                    for (int a = 0; a < m_renderers.Count; a++)
                    {
                        m_renderers[a].material = _skin.GarageSkin;
                    }
                }

                
                ApplyColorChange();


                // Apply to Selected Version also

                if (m_selectedVersion != null)
                {
                    GarageCarController2 selectedCarController = m_selectedVersion.GetComponent<GarageCarController2>();

                    if (selectedCarController != null)
                    {
                        selectedCarController.ChangeSkin(_skin);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the colour and applies it, then repeats on the copy, whose m_selectedVersion is
        /// unset, so the call ends there.
        /// </summary>
        public void ChangeColor(Color _color)
        {
            SkinColor = _color;

            ApplyColorChange();

            // Apply to Selected Version also

            if (m_selectedVersion != null)
            {
                GarageCarController2 selectedCarController = m_selectedVersion.GetComponent<GarageCarController2>();

                if (selectedCarController != null)
                {
                    selectedCarController.ChangeColor(_color);
                }
            }
        }

        /// <summary>
        /// "_Grey" is 1 for a gray car and 0 otherwise; OnlyReskinBody limits the update to the
        /// first renderer.
        /// </summary>
        public void ApplyColorChange()
        {
            if (OnlyReskinBody)
            {
               

                Material m = m_renderers[0].material;
                m.SetFloat("_Grey", CarIsGrey ? 1.0f : 0.0f);
                m.SetColor("_Color", SkinColor);
            }
            else
            {

                for (int a = 0; a < m_renderers.Count; a++)
                {
                    Material m = m_renderers[a].material;
                    m.SetFloat("_Grey", CarIsGrey ? 1.0f : 0.0f);
                    m.SetColor("_Color", SkinColor);
                }
            }
        }

        /// <summary>
        /// Applies the SkinController's default colour without changing SkinColor, and only to this
        /// model, not its copy.
        /// </summary>
        public void ApplyLootboxDefaultColor()
        {
            SkinController cont = GetComponent<SkinController>();

            if( cont != null)
            {
                Color c = cont.GetDefaultColor();

                if (OnlyReskinBody)
                {
                    Material m = m_renderers[0].material;
                    m.SetFloat("_Grey", CarIsGrey ? 1.0f : 0.0f);
                    m.SetColor("_Color", c);
                }
                else
                {
                    for (int a = 0; a < m_renderers.Count; a++)
                    {
                        Material m = m_renderers[a].material;
                        m.SetFloat("_Grey", CarIsGrey ? 1.0f : 0.0f);
                        m.SetColor("_Color", c);
                    }
                }
            }
        }
    }

}
