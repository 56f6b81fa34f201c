// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI (UI), TextMeshPro (3D) and TMP_InputField.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public void SetText(string sourceText) => text = sourceText;
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        // Size of one font point in this component's units (pixels for UI text, world units for 3D text).
        protected virtual float PointSize => 1f;
        // Estimated from the text: longest line at half an em per character, one em per line.
        public Bounds textBounds
        {
            get
            {
                string[] lines = m_text.Split('\n');
                int longest = 0;
                foreach (var l in lines) longest = Math.Max(longest, l.Length);
                float em = m_fontSize * PointSize;
                return new Bounds(Vector3.zero, new Vector3(longest * em * 0.5f, m_text.Length == 0 ? 0f : lines.Length * em, 0f));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        protected override float PointSize => 0.1f;
    }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        // Setting the text raises onValueChanged when it changes; onEndEdit is raised by the host when typing ends.
        public string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; m_OnValueChanged.Invoke(value); }
        }
    }
}
