/*
 * Each test gets a fresh instance, so the constructor's server, address and scene belong to that
 * test alone, and Dispose closes the listener afterwards. Tests drive the scene only through the
 * typed lines Scene.Do takes, so a helper such as LogIn or AddFilm is just a fixed series of those
 * lines. PlayerPrefs and the server's films, ratings and sessions outlive Restart, so a rebuilt
 * scene still sees what earlier steps of the same test stored. Rows and TextOf read results back
 * from the live objects after the frames have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test acts as a user on the example's scene, against the server replacement on a free loopback port.
public class JobTests : IDisposable
{
    /// <summary>
    /// Find resolves this path name by name from the scene's roots, so renaming any of these
    /// objects breaks every add-film step.
    /// </summary>
    private const string AddView = "Canvas/ByDate/addFilmObj";
    private readonly WatchlistServer server;
    private readonly string address;

    public JobTests()
    {
        // Port 0 lets the system pick an unused loopback port, which is read back and released so
        // the server can bind it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        server = new WatchlistServer(port);
        server.Start();
        address = "http://127.0.0.1:" + port + "/watchlist/queries/";
        // Clearing and saving the prefs keeps a remembered login from one test from prefilling the
        // login of the next.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Restart();
    }

    public void Dispose()
    {
        server.Stop();
    }

    private void Restart()
    {
        // Only the scene and the player are rebuilt; the server keeps running, which is how a test
        // stands for a second session or a second user.
        Player.Reset();
        Scene.Build(address);
    }

    private static Model Model
    {
        // Looked up on every use because Restart replaces the objects, so a cached Model would be
        // stale.
        get { return UnityEngine.Object.FindObjectOfType<Model>(); }
    }

    private static void Do(params string[] lines)
    {
        // Scene.Do runs the frames after each line, so each step sees what the step before it
        // caused.
        foreach (string line in lines) Scene.Do(line);
    }

    private static void LogIn(string user, string password)
    {
        // Act calls TryLogin on the first component of Canvas/Login that has a member of that
        // name.
        Do("Canvas/Login/txt_loginUsername text " + user, "Canvas/Login/txt_loginPw text " + password, "Canvas/Login TryLogin");
    }

    // Adds a film in the month on show, with a rating unless it is -1.
    private static void AddFilm(string name, int rating = -1)
    {
        // With the default -1 the rating toggle is left alone; AddFilm("X", 3) turns TogWithRating
        // on and sets DropRating to 3 before Submit.
        Do("Canvas/ByDate OnButAddFilmClicked", AddView + "/InfFilmName text " + name);
        if (rating >= 0) Do(AddView + "/TogWithRating isOn true", AddView + "/DropRating value " + rating);
        Do(AddView + " Submit");
    }

    private static void Vote(int row, int value)
    {
        // Row is 1-based, matching Find's "#N". OpenVote takes a Component, so Parse turns the
        // path into that object's component, and the later steps expect the dropdown at
        // Canvas/Vote.
        Do("Canvas/Content OpenVote Canvas/Content/template(Clone)#" + row + "/Vote",
            "Canvas/Vote/DropRating value " + value,
            "Canvas/Content SubmitVote Canvas/Vote/DropRating");
    }

    // Each row on show as "<name>|<ratings>".
    private static List<string> Rows()
    {
        // Only the clones of the template count as rows. Their first two Texts are the name and
        // the ratings, and Trim drops the padding that separates several users' ratings.
        return Scene.Find("Canvas/Content").transform.Cast<Transform>().Where(t => t.gameObject.name == "template(Clone)")
            .Select(t => t.GetComponentsInChildren<Text>()).Select(texts => texts[0].text + "|" + texts[1].text.Trim()).ToList();
    }

    private static string TextOf(string path)
    {
        // Prefers an InputField's text and falls back to a plain Text.
        return Scene.Find(path).GetComponent<InputField>()?.text ?? Scene.Find(path).GetComponent<Text>().text;
    }

    [Fact]
    public void LogInGoesToTheFilmsOfTheMonth()
    {
        LogIn("alice", "wonderland");
        Assert.Equal(Model.State.GetFilmsByDate, Model.CurState);
        Assert.Equal("alice", UnityEngine.Object.FindObjectOfType<PHPWrapper>().GetMyName());
    }

    [Fact]
    public void WrongPasswordStaysOnTheLogin()
    {
        LogIn("alice", "wrong");
        Assert.Equal(Model.State.Login, Model.CurState);
    }

    [Fact]
    public void RememberedLoginIsPrefilledAndLogsInWithTheSavedHash()
    {
        Do("Canvas/Login/ToogleRememberMe isOn true");
        LogIn("alice", "wonderland");
        Restart();
        Assert.Equal("alice", TextOf("Canvas/Login/txt_loginUsername"));
        Do("Canvas/Login TryLogin");
        Assert.Equal(Model.State.GetFilmsByDate, Model.CurState);
    }

    [Fact]
    public void MonthListShowsThatMonthsFilmsAndRefetchesWhenTheDateChanges()
    {
        LogIn("alice", "wonderland");
        AddFilm("The Big Lebowski");
        // The dropdown value is a 0-based month, so Month % 12 is next month; in March it is 3,
        // which is April, and in December it wraps to 0, January. The first film stays in the
        // current month.
        Do("Canvas/ByDate/DropMonth value " + DateTime.Now.Month % 12);
        Assert.Empty(Rows());
        AddFilm("Spirited Away Again");
        Assert.Equal(new[] { "Spirited Away Again|" }, Rows());
        Do("Canvas/ByDate/DropMonth value " + (DateTime.Now.Month - 1));
        Assert.Equal(new[] { "The Big Lebowski|" }, Rows());
        // Changing the year alone refetches; no film was added in 1999.
        Do("Canvas/ByDate/InfYear text 1999");
        Assert.Empty(Rows());
    }

    [Fact]
    public void SearchByNameShowsTheFilmsWhoseNameHoldsTheText()
    {
        LogIn("alice", "wonderland");
        AddFilm("The Big Lebowski");
        AddFilm("Spirited Away Again");
        // The stub server matches the name ignoring case, so "LEBOW" finds the film.
        Do("Canvas/Left/GetFilmsByName OnPointerDown", "Canvas/ByName/InfName text LEBOW");
        Assert.Equal(new[] { "The Big Lebowski|" }, Rows());
    }

    [Fact]
    public void ByRatingShowsTheRatedFilmsBestFirst()
    {
        LogIn("alice", "wonderland");
        AddFilm("The Big Lebowski", 3);
        AddFilm("Spirited Away Again", 0);
        AddFilm("Nobody Rated This");
        Do("Canvas/Left/GetFilmsByRating OnPointerDown");
        // The server orders films by average rating ascending, so 0 (Diamant) comes before 3
        // (Bronze), and the unrated film is left out of the list entirely.
        Assert.Equal(new[] { "Spirited Away Again|alice: Diamant", "The Big Lebowski|alice: Bronze" }, Rows());
    }

    [Fact]
    public void AddFilmWithRatingShowsItInTheMonthList()
    {
        LogIn("alice", "wonderland");
        AddFilm("The Big Lebowski", 1);
        Assert.Equal(new[] { "The Big Lebowski|alice: Gold" }, Rows());
    }

    [Fact]
    public void AddFilmRefusesAnEmptyNameAndYearsOutsideTheRange()
    {
        LogIn("alice", "wonderland");
        // An empty name, then years 1000 and 3000, are refused, while the two-letter "Up" in 1001
        // is kept; the empty name search then lists every stored film.
        Do("Canvas/ByDate OnButAddFilmClicked", AddView + " Submit");
        foreach (string[] film in new[] { new[] { "Long enough name", "1000" }, new[] { "Long enough name", "3000" }, new[] { "Up", "1001" } })
        {
            Do(AddView + "/InfFilmName text " + film[0], AddView + "/InfFilmYear text " + film[1], AddView + " Submit");
        }
        Do("Canvas/Left/GetFilmsByName OnPointerDown");
        Assert.Equal(new[] { "Up|" }, Rows());
    }

    [Fact]
    public void RatingAFilmShowsTheRatingInItsRow()
    {
        LogIn("alice", "wonderland");
        AddFilm("The Big Lebowski");
        // The first row's dropdown set to 0 shows as Diamant.
        Vote(1, 0);
        Assert.Equal(new[] { "The Big Lebowski|alice: Diamant" }, Rows());
    }

    [Fact]
    public void NewRatingReplacesMyEarlierOne()
    {
        LogIn("alice", "wonderland");
        AddFilm("The Big Lebowski", 1);
        // The server keys ratings by film and user, so alice's 4 (Holz) overwrites her earlier 1.
        Vote(1, 4);
        Assert.Equal(new[] { "The Big Lebowski|alice: Holz" }, Rows());
    }

    [Fact]
    public void SeveralUsersRatingsMakeOneRowWithMyOwnPreselected()
    {
        LogIn("bob", "builder");
        AddFilm("The Big Lebowski", 4);
        // Bob's film and rating stay on the server; the rebuilt scene lets alice log in fresh.
        Restart();
        LogIn("alice", "wonderland");
        Vote(1, 1);
        Assert.Equal(new[] { "The Big Lebowski|bob: Holz      alice: Gold" }, Rows());
        // The dropdown holds alice's own value, 1, not bob's 4.
        Assert.Equal(1, Scene.Find("Canvas/Content/template(Clone)/Vote/DropRating").GetComponent<Dropdown>().value);
    }

    [Fact]
    public void LeftElementSwitchesTheView()
    {
        LogIn("alice", "wonderland");
        Do("Canvas/Left/GetFilmsByName OnPointerDown");
        Assert.Equal(Model.State.GetFilmsByName, Model.CurState);
        Assert.True(Scene.Find("Canvas/Left/GetFilmsByName/slider").activeSelf);
        Assert.False(Scene.Find("Canvas/Left/GetFilmsByDate/slider").activeSelf);
    }

    // The test canvas starts inactive: it answers only once the Activator has switched it on.
    [Fact]
    public void TestCanvasLogsInAddsRatesFetchesAndHashes()
    {
        Do("TestCanvas/txt_loginUsername text alice", "TestCanvas/txt_loginPw text wonderland", "TestCanvas Login",
            "TestCanvas/txt_AddFilmName text Up", "TestCanvas/txt_AddFilmYear text 2009", "TestCanvas/txt_AddFilmMonth text 5", "TestCanvas AddFilm",
            "TestCanvas/txt_RateFilmId text 1", "TestCanvas/txt__RateFilmValue value 3", "TestCanvas RateFilm",
            "TestCanvas/txt_GetFilmByDateYear text 2009", "TestCanvas/txt_GetFilmByDateMonth text 5", "TestCanvas GetFilmByDate",
            "TestCanvas/txt_SHAClearText text abc", "TestCanvas GenerateSHA");
        // The login answer is followed by one line per user, so only its start is fixed.
        Assert.StartsWith("ok;1;alice;\n", TextOf("TestCanvas/lbl_loginresult"));
        Assert.Equal("ok;Up;1", TextOf("TestCanvas/lbl_AddFilm"));
        Assert.Equal("ok;1;3", TextOf("TestCanvas/lbl_RateFilm"));
        // One line per rating: film id, name, user id, value, user name.
        Assert.Equal("1;Up;1;3;alice;\n", TextOf("TestCanvas/lbl_GetFilmByDate"));
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", TextOf("TestCanvas/lbl_SHA"));
        // A login that gets no answer at all ends, and shows that empty answer.
        server.Stop();
        Do("TestCanvas Login");
        Assert.Equal(string.Empty, TextOf("TestCanvas/lbl_loginresult"));
    }

    [Fact]
    public void EscapeQuits()
    {
        // Main stops reading lines once Player.quit is set.
        Do("key escape");
        Assert.True(Player.quit);
    }
}
