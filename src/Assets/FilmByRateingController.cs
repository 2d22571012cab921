using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Requests films by rating, with no parameters, through the shared PHPWrapper; Update polls each
/// frame and, once done, stores the films in model.FilmsByDate and clears the descriptor.
/// </summary>
public class FilmByRateingController : MonoBehaviour {
    private PHPWrapper php;
    private PHPWrapper.GetFilmByRatingDesc desc;
    private Model model;

    void Start () {
        php = FindObjectOfType<PHPWrapper>();
        model = FindObjectOfType<Model>();
    }
	
	void Update () {
        if (desc != null && desc.done)
        {
            model.FilmsByDate = desc.films;
            desc = null;
        }
    }

    public void GetFilmByRating()
    {
        desc = new PHPWrapper.GetFilmByRatingDesc();
        php.AsyncGetFilmByRating(desc);
    }
}
