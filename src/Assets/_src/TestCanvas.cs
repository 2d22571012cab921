/*
 * Test panel that drives each PHPWrapper request from UI fields. Each button method builds a
 * descriptor from the inputs and starts the async call. Update polls every pending descriptor and,
 * once it is done, writes its text into the matching label and then clears it. Passwords are
 * SHA-256 hashed before login, and a separate button shows the hash of any entered text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TestCanvas : MonoBehaviour
{
    #region Variables
    [Header("Login")]
    public InputField txt_loginUsername;
    public InputField txt_loginPw;
    public Text lbl_loginresult;

    [Header("Get Film By Date")]
    public InputField txt_GetFilmByDateYear;
    public InputField txt_GetFilmByDateMonth;
    public Text lbl_GetFilmByDate;

    [Header("Add New Film")]
    public InputField txt_AddFilmName;
    public InputField txt_AddFilmYear;
    public InputField txt_AddFilmMonth;
    public Toggle txt_AddFilmWithRating;
    public Dropdown txt_AddFilmRating;
    public Text lbl_AddFilm;

    [Header("Rate Film")]
    public InputField txt_RateFilmId;
    public Dropdown txt__RateFilmValue;
    public Text lbl_RateFilm;

    [Header("SHA256")]
    public InputField txt_SHAClearText;
    public InputField lbl_SHA;

    /// <summary>
    /// Each descriptor stays non-null only while its request is pending, so Update can tell which
    /// results still need showing.
    /// </summary>
    public PHPWrapper.LoginDesc Logindesc;
    public PHPWrapper.GetFilmByDateDesc GetFilmDesc;
    public PHPWrapper.AddFilmDesc AddFilmDesc;
    public PHPWrapper.RateFilmDesc rateFilmDesc;

    PHPWrapper php;
    #endregion

    #region UnityMethods
    // Use this for initialization
    void Start()
    {
        php = FindObjectOfType<PHPWrapper>();
    }

    // Update is called once per frame
    void Update()
    {
        // Each block runs independently, so several requests can finish and update their labels in
        // the same frame.
        if (Logindesc != null && Logindesc.done)
        {
            lbl_loginresult.text = Logindesc.text;
            Logindesc = null;
        }
        if (GetFilmDesc != null && GetFilmDesc.done)
        {
            lbl_GetFilmByDate.text = GetFilmDesc.text;
            GetFilmDesc = null;
        }
        if (rateFilmDesc != null && rateFilmDesc.done)
        {
            lbl_RateFilm.text = rateFilmDesc.text;
            rateFilmDesc = null;
        }
        if (AddFilmDesc != null && AddFilmDesc.done)
        {
            lbl_AddFilm.text = AddFilmDesc.text;
            AddFilmDesc = null;
        }
    }
    #endregion
    #region Methodes

    public void Login()
    {
        // The username and hash are passed to the constructor as strings, which are immutable, so
        // clearing the fields below does not change the request.
        Logindesc = new PHPWrapper.LoginDesc(txt_loginUsername.text, Hash.getHashSha256(txt_loginPw.text));
        php.AsyncLogin(Logindesc);
        txt_loginUsername.text = string.Empty;
        txt_loginPw.text = string.Empty;
    }

    public void GetFilmByDate()
    {
        // Year and month go through as raw text with no parsing.
        GetFilmDesc = new PHPWrapper.GetFilmByDateDesc(txt_GetFilmByDateYear.text, txt_GetFilmByDateMonth.text);
        php.AsyncGetFilmByDate(GetFilmDesc);
    }

    public void AddFilm()
    {
        // The rating is passed as the dropdown's selected index, together with the toggle saying
        // whether to use it.
        AddFilmDesc = new PHPWrapper.AddFilmDesc(txt_AddFilmName.text, txt_AddFilmYear.text, txt_AddFilmMonth.text, txt_AddFilmWithRating.isOn, txt_AddFilmRating.value);
        php.AsyncAddFilm(AddFilmDesc);
    }

    public void RateFilm()
    {
        // Convert.ToInt32 throws a FormatException for empty or non-numeric text, and in that case
        // no request is sent.
        rateFilmDesc = new PHPWrapper.RateFilmDesc(Convert.ToInt32(txt_RateFilmId.text), txt__RateFilmValue.value);
        php.AsyncRateFilm(rateFilmDesc);
    }

    public void GenerateSHA()
    {
        // The hash is computed locally with no server call.
        lbl_SHA.text = Hash.getHashSha256(txt_SHAClearText.text);
    }

    #endregion


}
