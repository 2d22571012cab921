/*
 * Asks the scene's FilmByRateingController to get films by rating each time the scene's Model
 * raises StateChanged while its current state is GetFilmsByRating.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilmByRating : MonoBehaviour {
    
    private FilmByRateingController controller;
    private Model model;
    

    private void Start()
    {
        controller = FindObjectOfType<FilmByRateingController>();
        model = FindObjectOfType<Model>();

        model.StateChanged += OnStateChanged;
       
    }

    private void Update()
    {

    }

    public void OnStateChanged()
    {
        if (model.CurState == Model.State.GetFilmsByRating)
        {
            controller.GetFilmByRating();
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes so the Model stops calling this handler after the component is destroyed.
        model.StateChanged -= OnStateChanged;
    }

}
