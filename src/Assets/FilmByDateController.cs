/*
 * Requests the films for a given year and month through the shared PHPWrapper, then polls each
 * frame until the request is done and copies its films into the Model.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilmByDateController : MonoBehaviour {
    private PHPWrapper php;
    private PHPWrapper.GetFilmByDateDesc desc;
    private Model model;

    void Start () {
        php = FindObjectOfType<PHPWrapper>();
        model = FindObjectOfType<Model>();
    }
	
	void Update () {
        if (desc != null && desc.done)
        {
            model.FilmsByDate = desc.films;
            // Clearing the descriptor stops the same films from being copied again on later
            // frames.
            desc = null;
        }
    }

    public void GetFilmByDate(int year, int month)
    {
        desc = new PHPWrapper.GetFilmByDateDesc(year.ToString(), month.ToString());
        php.AsyncGetFilmByDate(desc);
    }
}
