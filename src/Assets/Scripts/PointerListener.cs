/*
 * Tracks whether a pointer is currently held on this UI element: pointer down sets _pressed, and
 * pointer up clears it.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class PointerListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    
    private bool _pressed;

    public void OnPointerDown (PointerEventData eventData) {
        _pressed = true;
    }

    public void OnPointerUp (PointerEventData eventData) {
        _pressed = false;
    }

}
