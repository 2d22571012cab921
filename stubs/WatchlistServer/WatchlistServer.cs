// Stands in for Watchlist's PHP back end: the six watchlist/queries/*.php that PHPWrapper posts to, answered
// in their wire format on a loopback port. Films and ratings live in memory; the users come from users.txt.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class WatchlistServer
{
    private class Film
    {
        public int id;
        public string name;
        public int year;
        public int month;
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly string[][] users = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "users.txt")).Select(line => line.Split(';')).ToArray();
    private readonly List<Film> films = new List<Film>();
    private readonly Dictionary<(int film, int user), int> ratings = new Dictionary<(int film, int user), int>();
    private readonly Dictionary<string, int> sessions = new Dictionary<string, int>();

    public WatchlistServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/watchlist/queries/");
    }

    public static void Main(string[] args)
    {
        WatchlistServer server = new WatchlistServer(int.Parse(args[0]));
        server.Start();
        Console.WriteLine("Watchlist server on http://127.0.0.1:" + args[0] + "/watchlist/queries/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        listener.Close();
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            byte[] answer = Encoding.UTF8.GetBytes(Answer(Path.GetFileName(context.Request.Url.AbsolutePath), form, context.Request.Cookies["PHPSESSID"]?.Value, context.Response));
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(answer);
            context.Response.Close();
        }
    }

    private string Answer(string script, NameValueCollection form, string session, HttpListenerResponse response)
    {
        int user = session != null && sessions.TryGetValue(session, out int id) ? id : 0;
        switch (script)
        {
            case "login.php":
                return Login(form["user"], form["pw"], response);
            case "getFilmByDate.php":
                return Lines(films.Where(f => f.year == ToInt(form["year"]) && f.month == ToInt(form["month"])));
            case "getFilmsByName.php":
                return Lines(films.Where(f => f.name.Contains(form["name"] ?? string.Empty, StringComparison.OrdinalIgnoreCase)));
            case "getFilmRecommendation.php":
                return Lines(films.Where(f => ratings.Keys.Any(k => k.film == f.id)).OrderBy(f => ratings.Where(r => r.Key.film == f.id).Average(r => r.Value)));
            case "addFilm.php":
                if (user == 0) return "error;not logged in";
                Film film = new Film { id = films.Count + 1, name = form["name"], year = ToInt(form["year"]), month = ToInt(form["month"]) };
                films.Add(film);
                return "ok;" + film.name + ";" + film.id;
            case "rateFilm.php":
                if (user == 0) return "error;not logged in";
                ratings[(ToInt(form["id"]), user)] = ToInt(form["value"]);
                return "ok;" + form["id"] + ";" + form["value"];
            default:
                response.StatusCode = 404;
                return "error;no such query";
        }
    }

    private string Login(string name, string pw, HttpListenerResponse response)
    {
        string session = Guid.NewGuid().ToString("N");
        response.AppendHeader("Set-Cookie", "PHPSESSID=" + session + "; path=/");
        string[] found = users.FirstOrDefault(u => u[1] == name && u[2] == pw);
        if (found == null) return "error;wrong user or password\n";
        sessions[session] = int.Parse(found[0]);
        return "ok;" + found[0] + ";" + found[1] + ";\n" + string.Concat(users.Select(u => u[0] + ";" + u[1] + ";\n"));
    }

    // A line per film and rating, and one with empty rating fields for a film that has none.
    private string Lines(IEnumerable<Film> list)
    {
        StringBuilder lines = new StringBuilder();
        foreach (Film film in list)
        {
            List<KeyValuePair<(int film, int user), int>> rated = ratings.Where(r => r.Key.film == film.id).ToList();
            if (rated.Count == 0) lines.Append(film.id + ";" + film.name + ";;;;\n");
            foreach (var rating in rated)
            {
                lines.Append(film.id + ";" + film.name + ";" + rating.Key.user + ";" + rating.Value + ";" + users.First(u => u[0] == rating.Key.user.ToString())[1] + ";\n");
            }
        }
        return lines.ToString();
    }

    private static int ToInt(string s)
    {
        int.TryParse(s, out int x);
        return x;
    }
}
