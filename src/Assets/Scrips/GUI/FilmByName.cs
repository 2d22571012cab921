/*
 * Asks FilmByNameController for films matching the name field whenever Model's state changes and
 * the current state is GetFilmsByName; ContentFilms also calls OnStateChanged after a rating is
 * saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilmByName : MonoBehaviour {
    public InputField InfName;

    private FilmByNameController controller;
    private Model model;

    private void Start()
    {
        controller = FindObjectOfType<FilmByNameController>();
        model = FindObjectOfType<Model>();

        model.StateChanged += OnStateChanged;
    }

    private void Update()
    {
        
    }

    public void OnStateChanged()
    {
        if (model.CurState == Model.State.GetFilmsByName)
        {
            controller.GetFilmByName(InfName.text);
        }
    }

    private void OnDestroy()
    {
        model.StateChanged -= OnStateChanged;
    }
}
