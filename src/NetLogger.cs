/*
 * Logs a message wrapped in a rich-text color tag, green by default.
 */
using UnityEngine;

public class NetLogger
{
    public static void Log(string msg, string color = "green", UnityEngine.Object context = null)
    {
        Debug.Log($"<color={color}>{msg}</color>", context);
    }
}
