// Stand-in for Unity's UnityEngine.UI module (Graphic, Image, Text, Selectable, Button, InputField, Slider,
// ScrollRect): the components hold their state; nothing is drawn. A click reaches Button.OnPointerClick
// through the engine host (Engine.Click).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // No fading over time: the colour's alpha takes the new value at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = color;
            // Unity fades the CanvasRenderer's alpha and leaves color as it was; this stub writes
            // the alpha into color.
            color = new Color(c.r, c.g, c.b, alpha);
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // The sprite shown: the override when one is set, else sprite.
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        // Invokes onClick when the button is active, enabled and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so any pointer button clicks; Unity's Button answers only the
            // left button.
            if (IsActive() && interactable)
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        // Clamped to 0..1 (Unity's default minValue..maxValue).
        public float value
        {
            get { return m_Value; }
            // Nothing is notified of the change, unlike Unity's Slider, which fires
            // onValueChanged.
            set { m_Value = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        /// <summary>
        /// A stored number that moves no content, unlike Unity, which derives it from the content
        /// and viewport bounds.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
