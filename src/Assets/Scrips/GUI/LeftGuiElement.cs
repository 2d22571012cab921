/*
 * Passes each pointer press on this UI element to the listeners assigned to its onPointerDown
 * event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LeftGuiElement : MonoBehaviour, IPointerDownHandler
{

    /// <summary>
    /// Marking the subclass serializable lets the public event field be saved and its listeners be
    /// wired in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class EventOnPointerDown : UnityEvent
    {
       
    }

    public Model.State setStateTo;
    public GameObject slider;
    
    public EventOnPointerDown onPointerDown;
    
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("calendar");
        onPointerDown.Invoke();
    }
}
