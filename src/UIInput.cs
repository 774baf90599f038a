/*
 * Forwards each pointer press on this UI element to every registered listener in the order they
 * were added. This class offers no removal, so each AddOnMouseDownListener call adds another
 * listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIInput : MonoBehaviour, IPointerDownHandler
{
    public List<Action<PointerEventData>> OnMouseDownListeners = new List<Action<PointerEventData>>();

    public void OnPointerDown(PointerEventData eventData)
    {
        foreach (var action in OnMouseDownListeners)
        {
            action(eventData);
        }
    }

    public void AddOnMouseDownListener(Action<PointerEventData> action)
    {
        OnMouseDownListeners.Add(action);
    }
}
