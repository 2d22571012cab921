/*
 * Holds the year and month picker for the films-by-date view and asks FilmByDateController for
 * that month's films. Edits to the year field or month dropdown, and any Model state change, go
 * through OnStateChanged, which queries only while the state is GetFilmsByDate. The add-film
 * button opens AddFilmView prefilled with the picked year and month.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;


public class FilmByDate : MonoBehaviour {
    public AddFilmView addFilmObj;
    public Dropdown DropMonth;
    public InputField InfYear;
    
    private FilmByDateController controller;
    private Model model;

    void Start()
    {
        controller = FindObjectOfType<FilmByDateController>();
        model = FindObjectOfType<Model>();
        model.FilmsByDateChanged += OnListGetFilmsByDateChanged;
        model.StateChanged += OnStateChanged;

        InfYear.text = DateTime.Now.Year.ToString();
        //fill dropDown options values
        List<Dropdown.OptionData> lDrop = new List<Dropdown.OptionData>();
        foreach (string drop in Helper.Months)
        {
            lDrop.Add(new Dropdown.OptionData(drop));
        }
        DropMonth.options = lDrop;
        // The dropdown is 0-based, so January is index 0.
        DropMonth.value = DateTime.Now.Month-1;

        // The int and string overloads below match each event's signature and both lead to
        // OnStateChanged.
        DropMonth.onValueChanged.AddListener(OnDateChanged);
        InfYear.onValueChanged.AddListener(OnDateChanged);
    }

    void Update()
    {

    }

    public void OnDateChanged(string value)
    {
        OnStateChanged();
    }

    public void OnDateChanged(int value)
    {
        OnStateChanged();
    }

   public void OnDateChanged()
    {
        // Turns the 0-based dropdown index back into a 1-based month.
        controller.GetFilmByDate(Helper.ToInt(InfYear.text), DropMonth.value+1);
    }

    public void OnStateChanged()
    {
        if (model.CurState == Model.State.GetFilmsByDate)
        {
            OnDateChanged();
        }
    }

    public void OnListGetFilmsByDateChanged()
    {
        Debug.Log("films: " + model.FilmsByDate.Count);
    }

    private void OnDestroy()
    {
        model.FilmsByDateChanged -= OnListGetFilmsByDateChanged;
        model.StateChanged -= OnStateChanged;
    }

    public void OnButAddFilmClicked()
    {
        addFilmObj.Show(InfYear.text, DropMonth.value + 1);
    }
}
