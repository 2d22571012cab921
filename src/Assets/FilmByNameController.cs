/*
 * Searches films by name through the shared PHPWrapper and, once the polled descriptor reports
 * done, stores the results in the model's FilmsByDate field, the same field the date search fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilmByNameController : MonoBehaviour {
    private PHPWrapper php;
    private PHPWrapper.GetFilmByNameDesc desc;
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

    public void GetFilmByName(string name)
    {
        desc = new PHPWrapper.GetFilmByNameDesc(name);
        php.AsyncGetFilmByName(desc);
    }
}
