// Stand-in for the MaterialUI package (namespace MaterialUI): ripples, switches, the progress bar
// and the modal alert. An alert keeps its texts and button callbacks; the host shows the open
// alerts and presses their buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI {
    public class MaterialRipple : Behaviour {
        public Color graphicColor;
        public void SetGraphicColor(Color color, bool animate) { graphicColor = color; }
    }

    public class MaterialSwitch : Behaviour {
        public Color backOffColor;
        public Color graphicOffColor;
        /// <summary>Makes the switch usable and paints its label in the off colour.</summary>
        public void Enable() {
            enabled = true;
            foreach (Text label in GetComponentsInChildren<Text>()) label.color = graphicOffColor;
        }
    }

    public class LinearProgressIndicator : Behaviour {
        public float currentProgress;
        /// <summary>
        /// The animate flag is ignored and the value is set at once, where MaterialUI's indicator
        /// can animate to it.
        /// </summary>
        public void SetProgress(float progress, bool animate) { currentProgress = progress; }
    }

    public class DialogAnimatorSlide {
        public enum SlideDirection { Top, Bottom, Left, Right }
        public float animationDuration;
        public SlideDirection slideInDirection, slideOutDirection;
        public DialogAnimatorSlide(float animationDuration, SlideDirection slideInDirection, SlideDirection slideOutDirection) {
            this.animationDuration = animationDuration;
            this.slideInDirection = slideInDirection;
            this.slideOutDirection = slideOutDirection;
        }
    }

    public class DialogAlert : MonoBehaviour {
        public string bodyText, affirmativeText, titleText, dismissiveText;
        private Action onAffirmative, onDismissive;
        public DialogAnimatorSlide dialogAnimator;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public void Initialize(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText, string titleText,
                Sprite icon, Action onDismissiveButtonClicked, string dismissiveButtonText) {
            this.bodyText = bodyText;
            this.onAffirmative = onAffirmativeButtonClicked;
            this.affirmativeText = affirmativeButtonText;
            this.titleText = titleText;
            this.onDismissive = onDismissiveButtonClicked;
            this.dismissiveText = dismissiveButtonText;
        }

        /// <summary>
        /// Only records the alert for the host. Nothing is drawn, slid in or dimmed behind it, and
        /// dialogAnimator is never read, while MaterialUI shows the modal over a dimmed background.
        /// </summary>
        public void ShowModal() { DialogManager.shown.Add(this); }

        public void AffirmativeButtonClicked() { close(onAffirmative); }
        public void DismissiveButtonClicked() { close(onDismissive); }

        private void close(Action callback) {
            DialogManager.shown.Remove(this);
            Destroy(gameObject);
            callback?.Invoke();
        }
    }

    public static class DialogManager {
        internal static readonly List<DialogAlert> shown = new List<DialogAlert>();

        /// <summary>The alerts on screen, newest last.</summary>
        public static DialogAlert[] Shown { get { return shown.Where(a => a.gameObject.activeInHierarchy).ToArray(); } }

        public static DialogAlert CreateAlert() { return new GameObject("DialogAlert").AddComponent<DialogAlert>(); }
    }

    public static class RectTransformExtension {
        public static void SetParentAndScale(this RectTransform rectTransform, Transform parent, Vector3 scale, bool worldPositionStays) {
            rectTransform.SetParent(parent, worldPositionStays);
            rectTransform.localScale = scale;
        }
    }
}
