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
        public void Invoke() => Array.ForEach(m_Listeners.ToArray(), call => call());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        public void Invoke(T0 arg0) => Array.ForEach(m_Listeners.ToArray(), call => call(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }

        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;

        internal void DimensionsChanged() => EngineHost.Guard(OnRectTransformDimensionsChange);
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController { }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPosition = 1,
        SizeDelta = 2,
        ScaleX = 4,
        ScaleY = 8,
        ScaleZ = 16,
        Scale = ScaleX | ScaleY | ScaleZ,
    }

    // Records nothing: there is no editor to show driven values in.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// This does nothing in the stub, unlike Unity, which queues the layout of this rect to be
        /// rebuilt before the next render.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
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
        public int fontSizeUsedForBestFit { get; private set; }

        // Best fit: the largest size in [min, max] at which the text fits the extents (min if none does).
        public bool Populate(string str, TextGenerationSettings settings)
        {
            int length = (str ?? string.Empty).Length;
            int size = settings.resizeTextForBestFit ? settings.resizeTextMaxSize : settings.fontSize;
            while (settings.resizeTextForBestFit && size > settings.resizeTextMinSize
                && (length * 0.5f * size > settings.generationExtents.x || size > settings.generationExtents.y))
            {
                size--;
            }
            fontSizeUsedForBestFit = size;
            return true;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [field: SerializeField] public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    // cachedTextGenerator is repopulated with the text's own settings and rect size whenever text, fontSize or
    // the best-fit settings change while resizeTextForBestFit is on.
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        private TextGenerator m_Generator;

        public virtual string text { get => m_Text; set => Change(ref m_Text, value ?? string.Empty); }
        public int fontSize { get => m_FontSize; set => Change(ref m_FontSize, value); }
        public bool resizeTextForBestFit { get => m_BestFit; set => Change(ref m_BestFit, value); }
        public int resizeTextMinSize { get => m_MinSize; set => Change(ref m_MinSize, value); }
        public int resizeTextMaxSize { get => m_MaxSize; set => Change(ref m_MaxSize, value); }

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_Generator is null)
                {
                    m_Generator = new TextGenerator();
                    Change(ref m_Text, m_Text);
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
            if (m_BestFit && rectTransform is RectTransform rt)
            {
                cachedTextGenerator.Populate(m_Text, GetGenerationSettings(rt.rect.size));
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1f;

        [field: SerializeField] public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // The sprite's pixel size, at 100 pixels per unit like a default canvas.
        public void SetNativeSize()
        {
            if (sprite is not null && rectTransform is RectTransform rt)
            {
                rt.sizeDelta = sprite.rect.size * (100f / sprite.pixelsPerUnit);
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
        [SerializeField] private Graphic m_TargetGraphic;

        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public SpriteState spriteState { get; set; }

        // The target graphic, else the Image on the same object.
        public Image image { get => m_TargetGraphic as Image ?? GetComponent<Image>(); set => m_TargetGraphic = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        internal bool m_Focused;

        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused => m_Focused;
        /// <summary>
        /// Focus takes effect at once here; in Unity, isFocused turns true only after the next
        /// frame's update.
        /// </summary>
        public void ActivateInputField() => m_Focused = isActiveAndEnabled && interactable;
    }

    public class CanvasScaler : UIBehaviour
    {
        [field: SerializeField] public float matchWidthOrHeight { get; set; }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        [field: SerializeField] public Vector2 spacing { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        [field: SerializeField] public RectTransform content { get; set; }
        public Vector2 velocity { get; set; }
        /// <summary>
        /// This is a plain stored value here: setting it moves no content, and reading it does not
        /// reflect the content's position. In Unity it is computed from the content and applied to
        /// it.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
        public void StopMovement() => velocity = Vector2.zero;
    }
}
