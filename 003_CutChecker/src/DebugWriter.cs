/*
 * Shows every Unity log message in a 100-pixel text area across the top of the screen while
 * enabled, newest message first.
 */
using UnityEngine;

public class DebugWriter : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance displays the same accumulated text.
    /// </summary>
    private static string log = string.Empty;
    private string output;
    private string stack;

    void OnGUI()
    {
        GUI.TextArea(new Rect(0, 0, Screen.width, 100), log);
    }

    void OnEnable()
    {
        Application.logMessageReceived += Log;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }

    private void Log(string logStr, string stackTrace, LogType type)
    {
        output = logStr;
        stack = stackTrace;
        log = output + "\n" + log;
    }
}
