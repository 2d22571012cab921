/*
 * Slides a UI panel into view while the Model's current state equals StateToShowUp, and slides it
 * back out of view in any other state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopGuiElement : MonoBehaviour {

    public Model.State StateToShowUp;
    private RectTransform rectT;
    private Model model;
    public float smoothTime = 0.5f;
    private Vector2 curvelocity = Vector2.zero;

    private void Start()
    {
        model = FindObjectOfType<Model>();
        rectT = GetComponent<RectTransform>();
        // The panel starts hidden, shifted up by its own rect height.
        rectT.anchoredPosition = Vector2.up * rectT.rect.height;
    }

    private void Update()
    {
        if (model.CurState == StateToShowUp)
        {
            // SmoothDamp eases toward zero offset in about smoothTime seconds. curvelocity carries
            // the speed between frames, so the panel changes direction smoothly if the state flips
            // partway through a move.
            rectT.anchoredPosition = Vector2.SmoothDamp(rectT.anchoredPosition, Vector2.zero, ref curvelocity, smoothTime);
        }
        else
        {
            rectT.anchoredPosition = Vector2.SmoothDamp(rectT.anchoredPosition, Vector2.up * rectT.rect.height, ref curvelocity, smoothTime);
        }
    }
}
