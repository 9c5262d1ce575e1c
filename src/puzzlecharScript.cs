using UnityEngine;
using UnityEngine.EventSystems;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// Sits on each letter of the grid and hands the player's touches on to the scene's gameScript.
    /// The matrix position is x = column, y = row.
    /// </summary>
    public class puzzlecharScript : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler {
        private Vector2 matrixPosition;
        private Vector2 screenPosition;

        public void setMatrixPosition(int row, int column) {
            matrixPosition = new Vector2(column, row);
        }

        public Vector2 getMatrixPosition() {
            return matrixPosition;
        }

        public void setScreenPosition(float x, float y) {
            screenPosition = new Vector2(x, y);
        }

        public void OnPointerDown(PointerEventData eventData) {
            FindObjectOfType<gameScript>().PointerDown(screenPosition, matrixPosition);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            FindObjectOfType<gameScript>().PointerEnter(screenPosition, matrixPosition);
        }

        public void OnPointerUp(PointerEventData eventData) {
            FindObjectOfType<gameScript>().PointerUp();
        }

        public void OnPointerExit(PointerEventData eventData) {
            FindObjectOfType<gameScript>().PointerExit();
        }
    }
}
