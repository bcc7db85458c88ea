// Stand-in for the engine's UI, event-system base and UnityEvent types (not the engine): state only, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;

        internal void DimensionsChanged()
        {
            try
            {
                OnRectTransformDimensionsChange();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPositionX = 1 << 0,
        AnchoredPositionY = 1 << 1,
        SizeDeltaX = 1 << 2,
        SizeDeltaY = 1 << 3,
        ScaleX = 1 << 4,
        ScaleY = 1 << 5,
        ScaleZ = 1 << 6,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        SizeDelta = SizeDeltaX | SizeDeltaY,
        Scale = ScaleX | ScaleY | ScaleZ,
        All = AnchoredPosition | SizeDelta | Scale,
    }

    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public Vector2 generationExtents;
    }

    // Measures a character as 0.5 * size wide and a line as size high, on one line.
    public class TextGenerator
    {
        public TextGenerator()
        {
        }

        public TextGenerator(int initialCapacity)
        {
        }

        public int fontSizeUsedForBestFit { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            int length = (str ?? string.Empty).Length;
            if (!settings.resizeTextForBestFit)
            {
                fontSizeUsedForBestFit = settings.fontSize;
                return true;
            }
            int size = settings.resizeTextMinSize;
            for (int s = settings.resizeTextMaxSize; s >= settings.resizeTextMinSize; s--)
            {
                if (length * 0.5f * s <= settings.generationExtents.x && s <= settings.generationExtents.y)
                {
                    size = s;
                    break;
                }
            }
            fontSizeUsedForBestFit = size;
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        private TextGenerator m_Generator;

        public virtual string text
        {
            get => m_Text;
            set => Change(ref m_Text, value ?? string.Empty);
        }

        public int fontSize
        {
            get => m_FontSize;
            set => Change(ref m_FontSize, value);
        }

        public bool resizeTextForBestFit
        {
            get => m_BestFit;
            set => Change(ref m_BestFit, value);
        }

        public int resizeTextMinSize
        {
            get => m_MinSize;
            set => Change(ref m_MinSize, value);
        }

        public int resizeTextMaxSize
        {
            get => m_MaxSize;
            set => Change(ref m_MaxSize, value);
        }

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator is null)
                {
                    m_Generator = new TextGenerator();
                    Repopulate();
                }
                return m_Generator;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            fontSize = m_FontSize,
            resizeTextForBestFit = m_BestFit,
            resizeTextMinSize = m_MinSize,
            resizeTextMaxSize = m_MaxSize,
            generationExtents = extents,
        };

        private void Change<T>(ref T field, T value)
        {
            field = value;
            Repopulate();
        }

        private void Repopulate()
        {
            if (m_BestFit && m_GameObject is not null)
            {
                RectTransform rt = rectTransform;
                cachedTextGenerator.Populate(m_Text, GetGenerationSettings(rt is null ? Vector2.zero : rt.rect.size));
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public void SetNativeSize()
        {
            if (m_Sprite is not null && rectTransform is not null)
            {
                rectTransform.sizeDelta = m_Sprite.rect.size * (100f / m_Sprite.pixelsPerUnit);
            }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private SpriteState m_SpriteState;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image ?? GetComponent<Image>();
            set => m_TargetGraphic = value;
        }

        public SpriteState spriteState
        {
            get => m_SpriteState;
            set => m_SpriteState = value;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        internal bool m_Focused;

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public bool isFocused => m_Focused;

        public void ActivateInputField() => m_Focused = isActiveAndEnabled && interactable;
        public void DeactivateInputField() => m_Focused = false;
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight;

        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = value;
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing;

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        private Vector2 m_Velocity;
        private Vector2 m_NormalizedPosition = Vector2.one;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => m_NormalizedPosition.y = value;
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => m_NormalizedPosition.x = value;
        }

        public void StopMovement() => m_Velocity = Vector2.zero;
    }
}
