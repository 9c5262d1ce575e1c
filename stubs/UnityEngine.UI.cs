// Stand-in for Unity's UI package (namespace UnityEngine.UI): the graphics, the Toggle and the
// layout group that the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = new Color(1, 1, 1);
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public bool resizeTextForBestFit;
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Toggle : Behaviour {
        public class ToggleEvent {
            private readonly List<Action<bool>> listeners = new List<Action<bool>>();
            public void AddListener(Action<bool> call) { listeners.Add(call); }
            public void Invoke(bool value) { foreach (Action<bool> call in listeners.ToArray()) call(value); }
        }

        private bool value;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public bool isOn {
            get { return value; }
            set {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class VerticalLayoutGroup : Behaviour {
        /// <summary>Stacks the children downwards by their heights.</summary>
        public void SetLayoutVertical() {
            float y = 0;
            // Every child is stacked here, inactive ones too, with no padding or spacing, whereas
            // Unity's layout group skips inactive children and applies padding and spacing.
            foreach (Transform child in transform) {
                child.localPosition = new Vector3(0, y, 0);
                y -= ((RectTransform)child).sizeDelta.y;
            }
        }
    }
}
