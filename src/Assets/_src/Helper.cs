/*
 * Supplies small shared utilities: extension methods that copy a Unity vector with one component
 * replaced, fixed name tables, and a string-to-int parse that never throws.
 */
using UnityEngine;

public static class ClassExtensions
{
    /// <summary>
    /// Vector2 and Vector3 are structs, so these return a new value and leave the original
    /// untouched; callers must assign it back, as in pos = pos.NewY(0).
    /// </summary>
    public static Vector3 NewX(this Vector3 obj,float val)
    {
        return new Vector3(val, obj.y, obj.z);
    }
    public static Vector3 NewY(this Vector3 obj, float val)
    {
        return new Vector3(obj.x, val, obj.z);
    }
    public static Vector3 NewZ(this Vector3 obj, float val)
    {
        return new Vector3(obj.x, obj.y, val);
    }
    public static Vector2 NewX(this Vector2 obj, float val)
    {
        return new Vector2(val, obj.y);
    }
    public static Vector2 NewY(this Vector2 obj, float val)
    {
        return new Vector2(obj.x, val);
    }
}

public class Helper
{
    public static string[] Months = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
    public static string[] RatingMaterial = new string[] { "Diamant", "Gold", "Silber", "Bronze", "Holz"};

    public static int ToInt(string s)
    {
        int x = 0;
        // TryParse sets x to 0 when parsing fails, so null, empty or text such as "abc" yields 0
        // instead of throwing.
        int.TryParse(s, out x);
        return x;
    }
}
