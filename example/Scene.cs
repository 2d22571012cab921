// The engine's part of Watchlist and no more: builds in code the scene that a Unity scene file would hold,
// runs the frames, and turns typed lines into what a user's clicks and keys do to the UI controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    private static List<GameObject> roots = new List<GameObject>();

    public static void Main(string[] args)
    {
        Build(args[0]);
        string line;
        while (!Player.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                Console.WriteLine(line + ": " + e.GetBaseException().Message);
            }
        }
    }

    // Every behaviour on its object, the public fields that hold a component or an object each filled
    // with a child named after the field, and the bindings that the scene file would hold.
    public static void Build(string address)
    {
        roots.Clear();
        GameObject main = Add<Model>("Main", null).gameObject;
        main.AddComponent<PHPWrapper>().baseUrl = address;
        main.AddComponent<FilmByDateController>();
        main.AddComponent<FilmByNameController>();
        main.AddComponent<FilmByRateingController>();
        main.AddComponent<ExitOnEscape>();
        main.AddComponent<Activator>().ToActivate.Add(Add<TestCanvas>("TestCanvas", null, false).gameObject);

        GameObject canvas = Add<Canvas>("Canvas", null).gameObject;
        Login login = Add<Login>("Login", canvas);
        login.gameObject.AddComponent<LoginController>();
        login.txt_loginPw.onValueChanged.AddListener(text => login.OnPwChanged());
        LeftGui left = Add<LeftGui>("Left", canvas);
        foreach (Model.State state in Enum.GetValues(typeof(Model.State)))
        {
            Add<TopGuiElement>("Top" + state, canvas).StateToShowUp = state;
            if (state == Model.State.Login) continue;
            LeftGuiElement element = Add<LeftGuiElement>(state.ToString(), left.gameObject);
            element.setStateTo = state;
            element.onPointerDown = new LeftGuiElement.EventOnPointerDown();
            element.onPointerDown.AddListener(() => left.OnClickedonElement(element));
        }
        Add<FilmByDate>("ByDate", canvas);
        FilmByName byName = Add<FilmByName>("ByName", canvas);
        byName.InfName.onValueChanged.AddListener(text => byName.OnStateChanged());
        Add<FilmByRating>("ByRating", canvas);

        ContentFilms content = Add<ContentFilms>("Content", canvas);
        content.templateText.transform.SetParent(content.template, false);
        content.RatingText.transform.SetParent(content.template, false);
        Transform vote = Add<Animator>("Vote", content.template.gameObject, false).transform;
        content.DropRating.transform.SetParent(vote, false);
        content.DropRating.gameObject.AddComponent<ObTag>();
        Player.Run();
    }

    private static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return (T)Add(typeof(T), name, parent, active);
    }

    private static Component Add(Type type, string name, GameObject parent, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        if (parent == null) roots.Add(gameObject);
        else gameObject.transform.SetParent(parent.transform, false);
        gameObject.SetActive(active);
        Component component = gameObject.GetComponent(type) ?? gameObject.AddComponent(type);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (typeof(Component).IsAssignableFrom(field.FieldType)) field.SetValue(component, Add(field.FieldType, field.Name, gameObject));
            else if (field.FieldType == typeof(GameObject)) field.SetValue(component, Add(typeof(Transform), field.Name, gameObject).gameObject);
        }
        return component;
    }

    // One typed line: "<path> <member> [value]", "show <path>" or "key <name>"; then the frames run.
    public static void Do(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        if (words[0] == "show") Show(Find(words[1]), words[1]);
        else if (words[0] == "key") Player.Press(words[1]);
        else Act(Find(words[0]), words[1], words.Length > 2 ? words[2] : null);
        Player.Run();
    }

    // Sets a field or property of one of the object's components, or calls one of their public methods.
    private static void Act(GameObject target, string member, string value)
    {
        foreach (Component component in target.GetComponents<Component>())
        {
            Type type = component.GetType();
            PropertyInfo property = type.GetProperty(member);
            FieldInfo field = type.GetField(member);
            MethodInfo method = type.GetMethods().Where(m => m.Name == member).OrderBy(m => Math.Abs(m.GetParameters().Length - (value == null ? 0 : 1))).FirstOrDefault();
            if (property != null && property.CanWrite) property.SetValue(component, Parse(value, property.PropertyType));
            else if (field != null) field.SetValue(component, Parse(value, field.FieldType));
            else if (method != null) method.Invoke(component, method.GetParameters().Select(p => Parse(value, p.ParameterType)).ToArray());
            else continue;
            return;
        }
        throw new MissingMemberException(member);
    }

    private static object Parse(string value, Type type)
    {
        if (value == null) return null;
        if (typeof(Component).IsAssignableFrom(type)) return Find(value).GetComponent(type);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    // Object names from the root joined by "/"; "name#N" is the N-th child of that name.
    public static GameObject Find(string path)
    {
        GameObject found = null;
        foreach (string part in path.Split('/'))
        {
            string[] nameAndIndex = part.Split('#');
            found = Children(found).Where(g => g.name == nameAndIndex[0]).ElementAt(nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) - 1 : 0);
        }
        return found;
    }

    private static List<GameObject> Children(GameObject parent)
    {
        return parent == null ? roots : parent.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
    }

    // Prints the text of every active Text and InputField under the object, a line each with its path.
    private static void Show(GameObject gameObject, string path)
    {
        if (!gameObject.activeInHierarchy) return;
        foreach (Text text in gameObject.GetComponents<Text>()) Console.WriteLine(path + ": " + text.text);
        foreach (InputField field in gameObject.GetComponents<InputField>()) Console.WriteLine(path + ": " + field.text);
        List<GameObject> children = Children(gameObject);
        foreach (GameObject child in children)
        {
            List<GameObject> named = children.Where(g => g.name == child.name).ToList();
            Show(child, path + "/" + child.name + (named.Count > 1 ? "#" + (named.IndexOf(child) + 1) : string.Empty));
        }
    }
}
