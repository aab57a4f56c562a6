// Stand-in for the Unity engine: UnityEngine.UI components, plain state and their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
    }
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void Dispose() { }
    }

    public abstract class Graphic : UIBehaviour
    {
        Color colorField = Color.white;
        public virtual Color color { get => colorField; set { colorField = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        /// <summary>
        /// Unity's Graphic gives the built-in white texture here, not null.
        /// </summary>
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetAllDirty() => SetVerticesDirty();
        public virtual void SetVerticesDirty() { if (!destroyed) Engine.dirtyGraphics.Add(this); }
        // Run by the frame loop for graphics whose content changed, as Unity's canvas update does.
        internal void RebuildMesh() { using (var vh = new VertexHelper()) OnPopulateMesh(vh); }
        /// <summary>
        /// Unity's default fills the mesh with one quad over the rect in the graphic's color. Here
        /// the helper is only cleared, so nothing is drawn.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
        public virtual void SetNativeSize() { }
    }
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string textField = "";
        public Text() { color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 1); }
        public virtual string text
        {
            get => textField;
            set { value = value ?? ""; if (textField != value) { textField = value; SetVerticesDirty(); } }
        }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public float lineSpacing { get; set; } = 1;
        public bool supportRichText { get; set; } = true;
        public bool alignByGeometry { get; set; }
        TextGenerator gen, genLayout;
        public TextGenerator cachedTextGenerator => gen ?? (gen = new TextGenerator());
        public TextGenerator cachedTextGeneratorForLayout => genLayout ?? (genLayout = new TextGenerator());
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            font = font, color = color, fontSize = fontSize, lineSpacing = lineSpacing, richText = supportRichText, scaleFactor = 1, fontStyle = fontStyle,
            textAnchor = alignment, alignByGeometry = alignByGeometry, resizeTextForBestFit = resizeTextForBestFit, resizeTextMinSize = resizeTextMinSize,
            resizeTextMaxSize = resizeTextMaxSize, updateBounds = false, verticalOverflow = verticalOverflow, horizontalOverflow = horizontalOverflow,
            generationExtents = extents, pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f), generateOutOfBounds = true
        };
        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(text, GetGenerationSettings(Vector2.zero));
        public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(text, GetGenerationSettings(new Vector2(rectTransform != null ? rectTransform.rect.size.x : 0, 0)));
        public override void SetNativeSize() { if (rectTransform != null) rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight); }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        Sprite spriteField;
        float fill = 1;
        public Sprite sprite { get => spriteField; set { if (spriteField != value) { spriteField = value; SetAllDirty(); } } }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public override Texture mainTexture => sprite?.texture;
        public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
        // A placeholder image holds nothing, so it starts empty (a progress bar in a scene starts so).
        internal override void OnPlaceholder() { fill = 0; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override Texture mainTexture => texture;
        public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        // Interactable unless a CanvasGroup above it says otherwise.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parentT)
                foreach (var g in t.go.comps.OfType<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) return true; }
            return true;
        }
        public virtual void Select() { if (EventSystem.current.currentSelectedGameObject != go) EventSystem.current.SetSelectedGameObject(go); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        /// <summary>
        /// A null eventData counts as a left click here. Unity reads eventData.button with no null
        /// check.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup grp;
        public Graphic graphic { get; set; }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public ToggleGroup group
        {
            get => grp;
            set { grp = value; if (grp != null && on && IsActive()) grp.NotifyToggleOn(this); }
        }
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool send)
        {
            if (on == value) return;
            on = value;
            if (grp != null && grp.isActiveAndEnabled && IsActive() && (on || !grp.AnyTogglesOn() && !grp.allowSwitchOff))
            {
                on = true;
                grp.NotifyToggleOn(this, send);
            }
            if (send) onValueChanged.Invoke(on);
        }
        /// <summary>
        /// Any button and a null eventData toggle here. Unity toggles only on a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
        IEnumerable<Toggle> Toggles => Engine.components.OfType<Toggle>().Where(t => !t.destroyed && t.group == this && t.isActiveAndEnabled).ToArray();
        public void NotifyToggleOn(Toggle toggle) => NotifyToggleOn(toggle, true);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // Unity throws when the toggle does not belong to this group. Here any toggle is
            // accepted, and every other active toggle in the group is switched off.
            foreach (var t in Toggles) if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable] public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        int val;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        Text caption;
        // On a placeholder the missing asset's parts are added blank when first asked for.
        public Text captionText { get => caption ?? (caption = Part<Text>("Label")); set => caption = value; }
        public Image captionImage { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public bool expanded { get; private set; }
        public int value { get => val; set => Set(value, true); }
        void Set(int v, bool send)
        {
            if (v == val || options.Count == 0) return;
            val = Mathf.Clamp(v, 0, options.Count - 1);
            RefreshShownValue();
            if (send) onValueChanged.Invoke(val);
        }
        public void RefreshShownValue()
        {
            var d = options.Count > 0 ? options[Mathf.Clamp(val, 0, options.Count - 1)] : new OptionData();
            if (captionText != null) captionText.text = d.text ?? "";
            if (captionImage != null) { captionImage.sprite = d.image; captionImage.enabled = d.image != null; }
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        /// <summary>
        /// Unity's Show builds the list of options from the template. Here it only sets expanded,
        /// which nothing clears.
        /// </summary>
        public void Show() => expanded = true;
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string textField = "";
        ContentType content;
        Text textComp; Graphic hint;
        public Text textComponent { get => textComp ?? (textComp = Part<Text>("Text")); set => textComp = value; }
        public Graphic placeholder { get => hint ?? (hint = Part<Text>("Placeholder")); set => hint = value; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int characterLimit { get; set; }
        public LineType lineType { get; set; }
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public bool readOnly { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public char asteriskChar { get; set; } = '*';
        public bool isFocused { get; private set; }
        public ContentType contentType
        {
            get => content;
            set
            {
                content = value;
                switch (value)
                {
                    case ContentType.IntegerNumber: case ContentType.Pin: characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Custom: break;
                    default: characterValidation = CharacterValidation.None; break;
                }
                if (value == ContentType.Password) inputType = InputType.Password;
            }
        }
        public string text { get => textField; set => SetText(value, true); }
        void SetText(string value, bool send)
        {
            value = value ?? "";
            if (characterValidation != CharacterValidation.None)
            {
                var sb = new System.Text.StringBuilder();
                foreach (var ch in value) if (Valid(sb.ToString(), ch)) sb.Append(ch);
                value = sb.ToString();
            }
            if (!multiLine) value = value.Replace("\n", "").Replace("\r", "");
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (textField == value) return;
            textField = value;
            if (textComponent != null) textComponent.text = inputType == InputType.Password ? new string(asteriskChar, value.Length) : value;
            if (send) onValueChanged.Invoke(value);
        }
        /// <summary>
        /// Unity's EmailAddress validation admits only letters, digits, one @ and some symbols, and
        /// its Name validation also fixes capitals and refuses doubled spaces or apostrophes. Here
        /// EmailAddress falls to the default and passes every character, and Name checks each
        /// character on its own.
        /// </summary>
        bool Valid(string sofar, char ch)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Integer: return char.IsDigit(ch) || ch == '-' && sofar.Length == 0;
                case CharacterValidation.Decimal: return char.IsDigit(ch) || ch == '-' && sofar.Length == 0 || ch == '.' && !sofar.Contains('.');
                case CharacterValidation.Alphanumeric: return ch < 128 && char.IsLetterOrDigit(ch);
                case CharacterValidation.Name: return char.IsLetter(ch) || ch == ' ' || ch == '\'' || ch == '-';
                default: return true;
            }
        }
        /// <summary>
        /// Unity focuses the field at its next update; here isFocused turns true at once.
        /// </summary>
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) ActivateInputField(); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 normalized = new Vector2(0, 1);
        RectTransform contentRt;
        public RectTransform content { get => contentRt ?? (contentRt = Part<RectTransform>("Content")); set => contentRt = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public virtual void OnBeginDrag(PointerEventData eventData) { if (IsActive()) velocity = Vector2.zero; }
        // Moves the content by the pointer's movement along the enabled axes.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            var d = new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
            content.anchoredPosition += d;
            // The event always carries (0, 1), the starting value of normalized, whatever the
            // drag. Unity sends the normalizedPosition worked out from content and viewport.
            onValueChanged.Invoke(normalized);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }
}

namespace UnityEngine
{
}
