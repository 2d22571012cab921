/*
 * Sends POST requests to server scripts and parses their semicolon-separated text replies into
 * Model objects. Each public Async method sets the script name on a descriptor, builds form fields
 * and starts AsyncPostRequest as a coroutine. The caller keeps the descriptor, polls its done
 * flag, and afterward reads success, text or films. AsyncPostRequest sends the form, captures a
 * session cookie only for login, runs the optional parsing callback, and sets done last. Every
 * later request sends that stored cookie, so login has to finish before the other calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PHPWrapper : MonoBehaviour {
    #region Variables
    const string WWWLOGIN = "login.php";
    const string WWWGETFILMBYDATE = "getFilmByDate.php";
    const string WWWGETFILMBYNAME = "getFilmsByName.php";
    const string WWWGETFILMBYRATING = "getFilmRecommendation.php";
    const string WWWRATEFILM = "rateFilm.php";
    const string WWWADDFILM = "addFilm.php";
    /// <summary>
    /// Each request URL is baseUrl followed directly by a script name, so baseUrl must end with a
    /// slash.
    /// </summary>
    public string baseUrl = "https://watchlist.example/watchlist/queries/";

    /// <summary>
    /// Set from the first reply line of a successful login.
    /// </summary>
    [SerializeField] Model.User myUserData;
    /// <summary>
    /// Raw reply text of the most recent request of any kind, overwritten by each request.
    /// </summary>
    public string answer = string.Empty;
    [SerializeField] List<Model.User> allUsers = new List<Model.User>();

    /// <summary>
    /// Extra headers sent with every request; it stays empty until a login reply stores the session
    /// cookie in it.
    /// </summary>
    Dictionary<string, string> headerId = new Dictionary<string, string>();
    #endregion

    #region methods
    public string GetMyName()
    {
        return myUserData.name;
    }
    #endregion
    #region Unity Methodes
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    #endregion
    #region LoginMethodes

    /// <summary>
    /// Login is the only request that asks AsyncPostRequest to capture the session cookie.
    /// </summary>
    public void AsyncLogin(LoginDesc data)
    {
        data.link = WWWLOGIN;
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            {"user", data.user},
            {"pw", data.pw}
        };
        StartCoroutine(AsyncPostRequest(data, fields, LoginCallBack, true));
    }

    /// <summary>
    /// Needs at least two lines, with a first line of exactly four fields that starts with "ok".
    /// Every later line with three fields becomes a user, and other lines are skipped. For example,
    /// "ok;5;a;x\n3;b;y\n" sets my id to 5 and my name to a, and yields one user, 3/b. A reply
    /// without any newline fails even when it starts with "ok". A non-numeric id makes
    /// Convert.ToInt32 throw. On failure success stays false.
    /// </summary>
    IEnumerator LoginCallBack(LoginDesc data)
    {
        string[] lines = data.text.Split('\n');
        if (lines.Length > 1)
        {
            string[] lineParts = lines[0].Split(';');
            if (lineParts.Length == 4 && lineParts[0] == "ok")
            {
                myUserData = new Model.User(Convert.ToInt32(lineParts[1]), lineParts[2]);

                List<Model.User> userlist = new List<Model.User>();
                for (int i = 1; i < lines.Length; ++i)
                {
                    lineParts = lines[i].Split(';');
                    if (lineParts.Length == 3)
                    {
                        userlist.Add(new Model.User(Convert.ToInt32(lineParts[0]), lineParts[1]));
                    }
                }
                // Replaces the user list as a whole instead of merging into it.
                allUsers = userlist;
                data.success = true;
            }
        }
        yield return null;
    }
    #endregion
    #region GetFilmByDateMethodes

    public void AsyncGetFilmByDate(GetFilmByDateDesc data)
    {
        Debug.Log(" getfilms: ");
        data.link = WWWGETFILMBYDATE;
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            {"year",data.year },
            {"month",data.month }
        };
        StartCoroutine(AsyncPostRequest(data, fields, GetFilmByDateCallBack));
    }

    /// <summary>
    /// Each six-field line is one film and rating pair: field 0 is the film id, 1 the name, 3 the
    /// rating value and 4 the rater; fields 2 and 5 are not read. Lines with any other field count,
    /// such as the empty line after a trailing newline, are skipped. The rows "7;X;_;4;u1;_" and
    /// "7;X;_;2;u2;_" merge into one film with two ratings. A bad id throws, a bad value becomes 0,
    /// and success is never set here.
    /// </summary>
    IEnumerator GetFilmByDateCallBack(GetFilmByDateDesc data)
    {
        data.films = new List<Model.Film>();
        string[] lines = data.text.Split('\n');
        foreach (string line in lines)
        {
            string[] lineParts = line.Split(';');
            if (lineParts.Length == 6)
            {
                Debug.Log(lineParts[1]);
                Model.Film film = new Model.Film(Convert.ToInt32(lineParts[0]), lineParts[1]);
                Model.FilmRating rating = new Model.FilmRating(lineParts[4], Helper.ToInt(lineParts[3]));
                // IndexOf relies on Film.Equals, which compares ids only, so this finds an earlier
                // row for the same film; the search is linear for each row.
                int index = data.films.IndexOf(film);
                if(index == -1)
                {
                    film.AddRatingNotNull(rating);
                    data.films.Add(film);
                }
                else
                {
                    data.films[index].AddRatingNotNull(rating);
                }
            }
        }
        yield return null;
    }
    #endregion

    #region GetFilmByNameMethodes

    public void AsyncGetFilmByName(GetFilmByNameDesc data)
    {
        data.link = WWWGETFILMBYNAME;
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            {"name",data.name }
        };
        StartCoroutine(AsyncPostRequest(data, fields, GetFilmByNameCallBack));
    }

    /// <summary>
    /// Parses the reply exactly like GetFilmByDateCallBack: six-field lines, merged by film id.
    /// </summary>
    IEnumerator GetFilmByNameCallBack(GetFilmByNameDesc data)
    {
        data.films = new List<Model.Film>();
        string[] lines = data.text.Split('\n');
        foreach (string line in lines)
        {
            string[] lineParts = line.Split(';');
            if (lineParts.Length == 6)
            {
                Debug.Log(lineParts[1]);
                Model.Film film = new Model.Film(Convert.ToInt32(lineParts[0]), lineParts[1]);
                Model.FilmRating rating = new Model.FilmRating(lineParts[4], Helper.ToInt(lineParts[3]));
                int index = data.films.IndexOf(film);
                if (index == -1)
                {
                    film.AddRatingNotNull(rating);
                    data.films.Add(film);
                }
                else
                {
                    data.films[index].AddRatingNotNull(rating);
                }
            }
        }
        yield return null;
    }
    #endregion

    #region GetFilmByRating

    public void AsyncGetFilmByRating(GetFilmByRatingDesc data)
    {
        data.link = WWWGETFILMBYRATING;
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            {string.Empty,string.Empty }
        };
        StartCoroutine(AsyncPostRequest(data, fields, GetFilmByRatingCallBack));
    }

    /// <summary>
    /// Same parsing as the by-date callback, but it also logs every raw line.
    /// </summary>
    IEnumerator GetFilmByRatingCallBack(GetFilmByRatingDesc data)
    {
        data.films = new List<Model.Film>();
        string[] lines = data.text.Split('\n');
        foreach (string line in lines)
        {
            Debug.Log("CallBack: " + line);
            string[] lineParts = line.Split(';');
            if (lineParts.Length == 6)
            {
                Debug.Log(lineParts[1]);
                Model.Film film = new Model.Film(Convert.ToInt32(lineParts[0]), lineParts[1]);
                Model.FilmRating rating = new Model.FilmRating(lineParts[4], Helper.ToInt(lineParts[3]));
                int index = data.films.IndexOf(film);
                if (index == -1)
                {
                    film.AddRatingNotNull(rating);
                    data.films.Add(film);
                }
                else
                {
                    data.films[index].AddRatingNotNull(rating);
                }
            }
        }
        yield return null;
    }
    #endregion

    #region RateFilm
    public void AsyncRateFilm(RateFilmDesc data)
    {
        data.link = WWWRATEFILM;
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            {"id",data.id.ToString() },
            {"value",data.value.ToString() }
        };
        // With no callback, success stays false; the caller only sees done turn true and can read
        // the raw reply in text.
        StartCoroutine(AsyncPostRequest(data, fields));
    }
    #endregion
    #region AddFilm

    public void AsyncAddFilm(AddFilmDesc data)
    {
        data.link = WWWADDFILM;
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            {"name", data.filmName},
            {"year", data.year},
            {"month", data.month}
        };
        StartCoroutine(AsyncPostRequest(data, fields, AddFilmCallBack));
    }

    /// <summary>
    /// Expects a reply of exactly three fields that starts with "ok", with the new film id in field
    /// 2. Success is set before the optional rating request. That rating request is yielded on, so
    /// the outer AsyncPostRequest sets done only after the rating request has also finished.
    /// </summary>
    IEnumerator AddFilmCallBack(AddFilmDesc data)
    {
        string[] answer = data.text.Split(';');
        if (answer.Length == 3 && answer[0] == "ok")
        {
            if (data.withRating == false)
            {
                data.success = true;
            }
            else
            {
                data.success = true;
                int filmId = Convert.ToInt32(answer[2]);
                // Reusing the descriptor overwrites its link, and after the nested request its
                // text holds the rating reply instead of the add reply.
                data.link = WWWRATEFILM;
                Dictionary<string, string> fields = new Dictionary<string, string>
                    {
                        {"id",filmId.ToString() },
                        {"value",data.ratingValue.ToString()}
                    };
                yield return StartCoroutine(AsyncPostRequest(data, fields));
            }
        }
        yield return null;
    }
    #endregion

    #region Helper
    /// <summary>
    /// Fields are added in dictionary enumeration order. Yielding the WWW object suspends the
    /// coroutine until the request completes. The callback runs as a nested coroutine and is
    /// awaited, so done turns true only after parsing has finished.
    /// </summary>
    IEnumerator AsyncPostRequest<T>(T desc, Dictionary<string, string> fields, Func<T, IEnumerator> callBack = null, bool getSessionCookie = false) where T : PhpAsyncDesc
    {
        WWWForm form = new WWWForm();//construct a form that will be send in the post request
        foreach (string key in fields.Keys)
        {
            form.AddField(key, fields[key]);
        }
        WWW postRequest = new WWW(baseUrl + desc.link, form.data, headerId);//start the post request to the stored link
        yield return postRequest;
        if (getSessionCookie && postRequest.responseHeaders.ContainsKey("SET-COOKIE"))
        {
            // Keeps only the text before the first semicolon of Set-Cookie, so "id=abc; path=/"
            // becomes "id=abc". It replaces any earlier cookie.
            string sessionId = postRequest.responseHeaders["SET-COOKIE"].Split(';')[0];//get a sessionId to identify the post requests
            headerId.Clear();
            headerId.Add("Cookie", sessionId);
        }



        answer = postRequest.text;
        desc.text = postRequest.text;
        if(callBack != null) yield return StartCoroutine(callBack(desc));
        desc.done = true;
    }
    #endregion
    #region PhpAsyncDesc
    /// <summary>
    /// The done flag turns true when the request and its callback have both finished. Only
    /// callbacks that check the reply set success. text holds the raw reply, and tag is never read
    /// or written in this class.
    /// </summary>
    public class PhpAsyncDesc
    {
        public bool done = false;
        public bool success = false;
        public string link = string.Empty;
        public string text = null;
        public object tag = null;

    }

    public class LoginDesc : PhpAsyncDesc
    {
        public string user;
        public string pw;


        public LoginDesc(string user,string pw)
        {
            this.user = user;
            this.pw = pw;
        }
    }

    public class GetFilmByDateDesc : PhpAsyncDesc
    {
        public string year;
        public string month;
        public List<Model.Film> films;

        public GetFilmByDateDesc(string year, string month)
        {
            this.year = year;
            this.month = month;
        }
    }

    public class GetFilmByNameDesc : PhpAsyncDesc
    {
        public string name;
        public List<Model.Film> films;

        public GetFilmByNameDesc(string name)
        {
            this.name = name;
        }
    }

    public class GetFilmByRatingDesc : PhpAsyncDesc
    {
        public List<Model.Film> films;
    }

    public class RateFilmDesc : PhpAsyncDesc
    {
        public int id;
        public int value;
        public RateFilmDesc(int id, int value)
        {
            this.id = id;
            this.value = value;
        }
    }

    public class AddFilmDesc : PhpAsyncDesc
    {
        public string filmName;
        public string year;
        public string month;
        public bool withRating;
        public int ratingValue;
        public AddFilmDesc(string filmName, string year, string month, bool withRating, int ratingValue)
        {
            this.filmName = filmName;
            this.year = year;
            this.month = month;
            this.withRating = withRating;
            this.ratingValue = ratingValue;
        }
    }
    #endregion
}
