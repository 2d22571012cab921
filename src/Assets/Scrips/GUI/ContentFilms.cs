/*
 * Lists the films of the loaded date as copies of a hidden template row, shows everyone's ratings
 * per film and lets the user submit their own. When Model raises FilmsByDateChanged, the old rows
 * and detached vote popups are destroyed. The template's text, rating dropdown and film id tag are
 * then filled in before each copy, so every copy takes the values set just before it. SubmitVote
 * sends a rate-film request. Update polls that request and, when done, tells the date, name and
 * rating views to refresh. Update also eases the panel's scale to zero in the Login state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentFilms : MonoBehaviour {
    public RectTransform template;
    public Text templateText;
    public Text RatingText;
    public Dropdown DropRating;
    public Scrollbar scrollbar;

    private Model model;
    private RectTransform rectT;
    private Vector2 ScaleVelocity = Vector2.zero;
    /// <summary>
    /// Row copies for the current list, all destroyed on the next list change.
    /// </summary>
    private List<RectTransform> ContentElements = new List<RectTransform>();
    /// <summary>
    /// Vote popups reparented to the canvas by OpenVote; they are no longer under a row, so they
    /// are tracked and destroyed separately.
    /// </summary>
    private List<RectTransform> destroyOnDestroy = new List<RectTransform>();
    private PHPWrapper php;
    private PHPWrapper.RateFilmDesc desc;
    
 
    
    void Activate()
    {
        
    }
	
	void Start ()
    {
        model = FindObjectOfType<Model>();
        rectT = GetComponent<RectTransform>();
        php = FindObjectOfType<PHPWrapper>();
        model.FilmsByDateChanged += OnListGetFilmsByDateChanged;
        template.gameObject.SetActive(false);
        // The panel starts collapsed, and Update grows it once the state leaves Login.
        rectT.localScale = Vector3.zero;
    }
	

	void Update ()
    {
        if (desc != null)
        {
            if (desc.done)
            {
                FindObjectOfType<FilmByDate>().OnStateChanged();
                FindObjectOfType<FilmByName>().OnStateChanged();
                FindObjectOfType<FilmByRating>().OnStateChanged();
                desc = null;
            }
        }

        Vector2 targetScale = (model.CurState == Model.State.Login) ? Vector2.zero : Vector2.one;
        rectT.localScale = Vector2.SmoothDamp(rectT.localScale, targetScale, ref ScaleVelocity, 1f);
        
	}

    void OnListGetFilmsByDateChanged()
    {
        //Destroy Elements
        foreach (RectTransform rectT in destroyOnDestroy)
        {
            Destroy(rectT.gameObject);
        }
        destroyOnDestroy.Clear();
        foreach (RectTransform element in ContentElements)
        {
            Destroy(element.gameObject);
        }
        ContentElements.Clear();

        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        foreach (string s in Helper.RatingMaterial)
        {
            options.Add(new Dropdown.OptionData(s));
        }
        float spaceAfterPosY = 0;
        for (int i = 0; i < model.FilmsByDate.Count; i++)
        {
            Model.Film film = model.FilmsByDate[i];
            // Index 2 stays selected when none of this film's ratings belongs to the current user.
            int value = 2;
            templateText.text = film.name;
            RatingText.text = string.Empty;
            foreach (Model.FilmRating filmRating in film.filmRatings)
            {
                // Appends each rating as "name: label", using the rating value as an index into
                // Helper.RatingMaterial.
                RatingText.text += "      " + filmRating.username + ": " + Helper.RatingMaterial[filmRating.value];
                if (filmRating.username == php.GetMyName())
                {
                    value = filmRating.value;
                }
            }
            DropRating.options = options;
            DropRating.value = value;
            // The film id rides on the dropdown's ObTag, so SubmitVote knows which film to rate.
            DropRating.GetComponent<ObTag>().ob = film.id;

            // Instantiate copies the template as it is now, including the text and dropdown values
            // just set.
            RectTransform newRect = Instantiate(template).GetComponent<RectTransform>();
            newRect.SetParent(template.parent, false);
            // Rows stack downward: row i sits i times (row height + 10) below the template, so
            // with a height of 40, row 2 is 100 units lower.
            newRect.localPosition = new Vector3(template.localPosition.x, template.localPosition.y - (template.rect.height + 10) * i, template.localPosition.z);
            newRect.gameObject.SetActive(true);
            ContentElements.Add(newRect);
            spaceAfterPosY = newRect.anchoredPosition.y + newRect.rect.height + 20;
            // A scrollbar value of 1 puts the view back at the top.
            scrollbar.value = 1;
        }
    }
    private void OnDestroy()
    {
        model.FilmsByDateChanged -= OnListGetFilmsByDateChanged;
    }

    public void OpenVote(RectTransform sender)
    {
        // Passing true keeps the popup's world position while moving it under the canvas.
        sender.SetParent(sender.GetComponentInParent<Canvas>().transform, true);
       
        // Flips both the active state and the animator's show flag, so a second click closes it;
        // the sender is appended to the list on every click.
        sender.gameObject.SetActive(!sender.gameObject.activeSelf);
        destroyOnDestroy.Add(sender);

        Animator anim = sender.GetComponent<Animator>();
        anim.SetBool("show", !anim.GetBool("show"));
    }



    public void SubmitVote(Dropdown togRating)
    {
        int value = togRating.value;

        ObTag id = togRating.GetComponent<ObTag>();
        int idValue = id.ob;

        Debug.Log("id: " + idValue + "   value: " + value);

        desc = new PHPWrapper.RateFilmDesc(idValue, value);
        php.AsyncRateFilm(desc);
    }
}
