/*
 * Slides a form for adding a film between three anchor positions and, on submit, sends the entered
 * name, year, month and rating as an add-film request through the PHPWrapper found in Start. Show
 * resets the fields and places the window at the start anchor, heading for the show anchor. Hide
 * retargets it to the end anchor. Update moves the window every frame and, once the pending
 * request reports done, asks FilmByDate to reload its list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AddFilmView : MonoBehaviour {

    [Header("Position")]
    public RectTransform windowPos;
    public RectTransform start;
    public RectTransform show;
    public RectTransform end;
    /// <summary>
    /// Guards Show and Hide, so calling either while already in that state neither restarts the
    /// slide nor wipes typed input.
    /// </summary>
    private bool isShowing;
    
    [Header("UI Fields")]
    public InputField InfFilmName;
    public InputField InfFilmYear;
    public Dropdown DropFilmMonth;
    public Toggle TogWithRating;
    public Dropdown DropRating;

    private PHPWrapper php;
    private PHPWrapper.AddFilmDesc desc;
    private RectTransform targetPos;

    public float smoothSpeed = 3;
    private Vector3 velocity = Vector3.zero;

    [ContextMenu("Show")]
    public void Show()
    {
        Show(DateTime.Now.Year.ToString(), DateTime.Now.Month);
    }

	/// <summary>
	/// Month is 1-based and the dropdown is 0-based, so month 3 selects index 2.
	/// </summary>
	public void Show(string year, int Month)
    {
        if (!isShowing)
        {
            isShowing = true;
            velocity = Vector3.zero;
            windowPos.position = start.position;
            targetPos = show;

            InfFilmName.text = string.Empty;
            InfFilmYear.text = year;
            DropFilmMonth.value = Month - 1;
            TogWithRating.isOn = false;
            // Index 2 of the rating list is preselected, the same default ContentFilms uses for a
            // film the user has not rated.
            DropRating.value = 2;
        }
    }	

    [ContextMenu("Hide")]
	public void Hide()
    { if (isShowing)
        {
            isShowing = false;
            targetPos = end;
        }
    }

    public void Submit()
    {
        // The year must convert to a value from 1001 to 2999 and the name must not be empty;
        // otherwise nothing is sent and the form stays open.
        if (InfFilmName.text.Length > 0 && Helper.ToInt(InfFilmYear.text) > 1000 && Helper.ToInt(InfFilmYear.text) < 3000)
        {
            // Kept in desc so Update can poll its done flag and refresh the date view.
            desc = new PHPWrapper.AddFilmDesc(InfFilmName.text, InfFilmYear.text, (DropFilmMonth.value+1).ToString(), TogWithRating.isOn, DropRating.value);
            php.AsyncAddFilm(desc);
            Hide();
        }
    }

    void Start ()
    {
        php = FindObjectOfType<PHPWrapper>();

        List<Dropdown.OptionData> lDrop = new List<Dropdown.OptionData>();
        foreach (string drop in Helper.Months)
        {
            lDrop.Add(new Dropdown.OptionData(drop));
        }
        DropFilmMonth.options = lDrop;

        lDrop = new List<Dropdown.OptionData>();
        foreach (string drop in Helper.RatingMaterial)
        {
            lDrop.Add(new Dropdown.OptionData(drop));
        }
        DropRating.options = lDrop;
    }
	
	
	void Update ()
    {
        if (targetPos != null)
        {
            windowPos.position = Vector3.SmoothDamp(windowPos.position, targetPos.position, ref velocity, smoothSpeed);
        }

        if (desc != null)
        {
            if (desc.done)
            {
                FindObjectOfType<FilmByDate>().OnStateChanged();
                desc = null;
            }
        }
	}
}
