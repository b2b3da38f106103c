// Stand-in for UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, RawImage, Text and the mesh
// effects Shadow/Outline. Plain state: nothing is drawn; cross-fades apply their target at once.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        [System.NonSerialized] private RectTransform m_RectTransform;

        public static Material defaultGraphicMaterial { get; set; }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    SetVerticesDirty();
                }
            }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material != value)
                {
                    m_Material = value;
                    SetMaterialDirty();
                }
            }
        }

        /// <summary>
        /// Unity's Graphic returns a white texture here; this stub returns null.
        /// </summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null)
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        /// <summary>
        /// Always -1 in this stub. Unity reports the graphic's depth in its canvas and uses -1 only
        /// for a graphic that is not drawn.
        /// </summary>
        public int depth
        {
            get { return -1; }
        }

        public bool verticesDirty { get; private set; }
        public bool materialDirty { get; private set; }
        public bool layoutDirty { get; private set; }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            layoutDirty = true;
        }

        public virtual void SetVerticesDirty()
        {
            verticesDirty = true;
        }

        public virtual void SetMaterialDirty()
        {
            materialDirty = true;
        }

        public virtual void Rebuild()
        {
            verticesDirty = false;
            materialDirty = false;
            layoutDirty = false;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        /// <summary>
        /// Unity tweens the CanvasRenderer colour over the duration and leaves color unchanged.
        /// This stub ignores duration and ignoreTimeScale and writes the result into color at once,
        /// which marks the vertices dirty.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            Color c = m_Color;
            if (useRGB)
            {
                c.r = targetColor.r;
                c.g = targetColor.g;
                c.b = targetColor.b;
            }
            if (useAlpha)
            {
                c.a = targetColor.a;
            }
            color = c;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetVerticesDirty();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetAllDirty();
                }
            }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture != value)
                {
                    m_Texture = value;
                    SetMaterialDirty();
                }
            }
        }

        public override Texture mainTexture
        {
            get { return m_Texture; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                // The real component caps the distance at 600 units per axis.
                value.x = Mathf.Clamp(value.x, -600f, 600f);
                value.y = Mathf.Clamp(value.y, -600f, 600f);
                m_EffectDistance = value;
            }
        }
    }

    public class Outline : Shadow
    {
    }
}
