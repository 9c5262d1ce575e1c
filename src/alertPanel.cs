using UnityEngine;
using UnityEngine.UI;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// The red panel over the game that flashes on each of the last ten seconds of a countdown.
    /// </summary>
    public class alertPanel : MonoBehaviour {
        private const float FLASH_TIME = 0.5f;
        private float flashLeft = 0f;

        public void flash() {
            flashLeft = FLASH_TIME;
            setAlpha(0.5f);
        }

        void Update() {
            if (flashLeft > 0) {
                flashLeft -= Time.deltaTime;
                setAlpha(flashLeft > 0 ? 0.5f * flashLeft / FLASH_TIME : 0f);
            }
        }

        private void setAlpha(float alpha) {
            Image image = GetComponent<Image>();
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }
    }
}
