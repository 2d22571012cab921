/*
 * Holds shared view state, the current screen mode and the last list of films, and raises events
 * when either is assigned so listeners can refresh. CurState fires StateChanged only when the new
 * value differs from the old one. FilmsByDate fires on every assignment, even of the same list,
 * and changing the list in place fires nothing. The nested serializable User, Film and FilmRating
 * types carry parsed server data. Film equality depends on id alone, which lets list lookups merge
 * rows that describe the same film.
 */
using UnityEngine;
using System.Collections.Generic;

public class Model : MonoBehaviour
{
    #region Events
    public event System.Action StateChanged;
    public event System.Action FilmsByDateChanged;
    #endregion
    #region Variables 
    [SerializeField] private State state;
    [SerializeField] private List<Film> filmsByDate = new List<Film>();
    #endregion
    #region Properties

    public State CurState
    {
        get { return state; }
        set
        {
            if (state != value)
            {
                state = value;
                if(StateChanged != null) StateChanged();
            }
        }
    }

    public List<Film>  FilmsByDate
    {
        get { return filmsByDate; }
        set {
            filmsByDate = value;
            if (FilmsByDateChanged != null) FilmsByDateChanged();
        }
    }

    #endregion
    #region Enum
    public enum State
    {
        Login,
        GetFilmsByDate,
        GetFilmsByName,
        GetFilmsByRating
    }
    #endregion
    #region Classes
    [System.Serializable]
    public class User//represents a user
    {
        public string name;
        public int id;

        public User(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    [System.Serializable]
    public class Film//represents a film
    {
        public string name;
        public int id;
        public List<FilmRating> filmRatings;

        public Film(int id, string name)
        {
            this.id = id;
            this.name = name;
            filmRatings = new List<FilmRating>();
        }

        /// <summary>
        /// Only a username exactly equal to string.Empty is skipped, so a film row with no rater
        /// adds the film without a rating.
        /// </summary>
        public void AddRatingNotNull(FilmRating rating)
        {
            if (rating.username != string.Empty) filmRatings.Add(rating);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            Film objAsFilm = obj as Film;
            if (objAsFilm == null) return false;
            else return Equals(objAsFilm);
        }
        /// <summary>
        /// Matches Equals by using id alone, so two Film objects with id 7 but different names
        /// count as equal and hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return id;
        }
        public bool Equals(Film other)
        {
            if (other == null) return false;
            return (this.id.Equals(other.id));
        }
    }

    [System.Serializable]
    public class FilmRating 
    {
        public string username;
        public int value;

        public FilmRating(string username,int value)
        {
            this.username = username;
            this.value = value;
        }
    }
    #endregion

    #region Unity Methods
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Lets the Inspector context menu raise StateChanged again without changing state, which
    /// forces every listener to refresh.
    /// </summary>
    [ContextMenu("UpdateState")]
    void UIUpdateState()
    {
        if (StateChanged != null) StateChanged();
    }
    #endregion

    
}
