// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events) and its scene manager namespace.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public IReadOnlyList<UnityAction> Listeners => _calls;
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke() { foreach (UnityAction call in _calls.ToList()) call(); }

        // A copy for an instantiated clone: calls on objects inside the original point at the clone's own.
        internal UnityEvent CloneFor(Dictionary<Object, Object> map) {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (UnityAction call in _calls)
                copy._calls.Add(call.Target is Object o && map.TryGetValue(o, out Object mapped)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method) : call);
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager { }
}

namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Does nothing in this stub, whereas Unity fades the graphic's alpha to the target over
        /// the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class Text : Graphic {
        public string text = string.Empty;
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour {
        public bool interactable = true;
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable {
        public Text textComponent;
        string _text = string.Empty;
        public string text {
            get => _text;
            set { _text = value ?? string.Empty; if (textComponent != null) textComponent.text = _text; }
        }
    }

    public class Dropdown : Selectable {
        public class OptionData {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        int _value;
        public int value {
            get => _value;
            // Out-of-range values are stored as given and no change event fires, whereas Unity's
            // Dropdown clamps the value and raises onValueChanged.
            set { _value = value; if (captionText != null && value < options.Count) captionText.text = options[value].text; }
        }
        public void ClearOptions() { options.Clear(); value = 0; }
        public void AddOptions(List<OptionData> newOptions) { options.AddRange(newOptions); value = _value; }
    }

    public class LayoutElement : MonoBehaviour {
        public float preferredHeight;
    }
}
