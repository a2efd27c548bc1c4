/*
 * Sets Game.pressBtn while a pointer is held on this element and records where the press began;
 * releasing or leaving the element clears the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Press : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Game.pressBtn = true;
        Game.share().start_press_pos = Input.mousePosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Game.pressBtn = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Game.pressBtn = false;
    }
    public void OnPointerClick(PointerEventData eventData)
    {

    }
}
