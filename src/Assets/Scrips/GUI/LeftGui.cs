/*
 * Drives the left navigation panel, where each LeftGuiElement child is tied to a Model state and a
 * click sets Model.CurState to that state. Every frame, the slider of the element matching the
 * current state is shown and all others are hidden. The whole panel slides left by its own width
 * while the state is Login and returns to x = 0 otherwise.
 */
using System.Collections.Generic;
using UnityEngine;


public class LeftGui : MonoBehaviour {

    /// <summary>
    /// Caches each element's transform, script and slider so Update need not look them up every
    /// frame.
    /// </summary>
    private struct Child
    {
        public RectTransform rectT;
        public LeftGuiElement skript;
        public GameObject slider;

        public Child(RectTransform rectT, LeftGuiElement skript, GameObject slider)
        {
            this.rectT = rectT;
            this.skript = skript;
            this.slider = slider;
        }
    }
    
    private Model model;

    private RectTransform recT;
    private List<Child> children;
    private Vector2 sliderSpeed = Vector2.zero;
    private Vector2 curSliderPos = Vector2.zero;
    public List<RectTransform> sliders;
    private Vector3 velocity = Vector3.zero;

    void Start () {
        model = FindObjectOfType<Model>();
        recT = GetComponent<RectTransform>();

        children = new List<Child>();
        // Elements are gathered once here; Update only walks this list.
        LeftGuiElement[] childrenArray = transform.GetComponentsInChildren<LeftGuiElement>();
        foreach (LeftGuiElement skript in childrenArray)
        {
            children.Add(new Child(skript.GetComponent<RectTransform>(), skript, skript.slider));
        }
    }
	
	void Update () {
        // Stays zero when no element matches the current state.
        Vector2 anchoredPosition = Vector2.zero;
        foreach (Child child in children)
        {

            if (child.skript.setStateTo == model.CurState)
            {
                anchoredPosition = child.rectT.anchoredPosition;

                if (!child.slider.activeSelf)
                {
                    child.slider.SetActive(true);
                }
            }
            else
            {
                if (child.slider.activeSelf)
                    child.slider.SetActive(false);
            }
        }

        curSliderPos = Vector2.SmoothDamp(curSliderPos, anchoredPosition, ref sliderSpeed, 1f);

        // With a panel 200 wide, the target x is -200 in Login, moving the panel its full width to
        // the left.
        float targetX = (model.CurState == Model.State.Login) ? -recT.rect.width : 0;
        recT.anchoredPosition =  Vector3.SmoothDamp(recT.anchoredPosition, recT.anchoredPosition.NewX(targetX), ref velocity, 1f);


    }

    public void OnClickedonElement(LeftGuiElement element)
    {
        Debug.Log("leftGui: " + element.setStateTo);
        // Other views react to this through Model's state.
        model.CurState = element.setStateTo;
    }
}
