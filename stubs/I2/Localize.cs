// Stand-in for I2 Localization's Localize component: it holds a term and writes the term's text in
// the current language into the text component on its GameObject (TextMeshPro or uGUI Text).
// When the term has no text the component's text is left as it is. Every Localize that was given a
// term is re-applied when LocalizationManager.CurrentLanguage changes.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        static readonly List<Localize> live = new List<Localize>();

        /// <summary>The term, as a scene would set it in the inspector.</summary>
        public string Term;
        /// <summary>The secondary term (the font in the library); kept, not used.</summary>
        public string SecondaryTerm;

        public void SetTerm(string primary)
        {
            SetTerm(primary, null);
        }

        public void SetTerm(string primary, string secondary)
        {
            Term = primary;
            if (secondary != null)
                SecondaryTerm = secondary;
            OnLocalize();
        }

        void OnEnable()
        {
            OnLocalize();
        }

        void OnLocalize()
        {
            if (!live.Contains(this))
                live.Add(this);
            if (string.IsNullOrEmpty(Term))
                return;
            string text = LocalizationManager.GetTermTranslation(Term);
            if (text == null)
                return;
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null)
                tmp.text = text;
            var uiText = GetComponent<UnityEngine.UI.Text>();
            if (uiText != null)
                uiText.text = text;
        }

        internal static void ApplyAll()
        {
            live.RemoveAll(localize => localize == null);
            foreach (var localize in live.ToArray())
                localize.OnLocalize();
        }
    }
}
