/*
 * Shows the active window's rectangle and window handles in a Text element every frame. On start
 * it can also maximize this process's window. Start walks the top-level windows through
 * EnumWindows until it finds one owned by the current process, then maximizes that window. On quit
 * it overwrites the screen manager resolution and fullscreen prefs with 800, 600 and 0. All window
 * calls go through user32.dll, so they need Windows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;

public class UIDebug : MonoBehaviour
{
    #region Variables
    public Text Text;
    public bool maximizeInStandaloneWin = true;

    /// <summary>
    /// Sequential layout with four ints matches the native RECT, so GetWindowRect can fill the
    /// struct directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        //Overriding the .ToString() method can be useful for debugging the Rectangle values.
        public override string ToString()
        {
            return String.Format(CultureInfo.CurrentCulture, "{{Left={0},Top={1},Right={2},Bottom={3}}}", Left, Top, Right, Bottom);
        }
    }

    private const UInt32 SWP_SHOWWINDOW = 0x0040;
    private const int GWL_STYLE = -16;
    private const int WS_BORDER = 1;
    private const int WS_MAXIMIZE = 0x01000000;
    private const int SW_MAXIMIZE = 3;
    private const int SW_RESTORE = 9;

    private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    #endregion

    #region Dll Imports

    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
    static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    static extern IntPtr SetWindowLong(IntPtr hwnd, int _nIndex, int dwNewLong);

    [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
    static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", CharSet = CharSet.Auto, SetLastError = true)]
    static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

    [DllImport("user32.dll", EntryPoint = "EnumWindows", CharSet = CharSet.Auto, SetLastError = true)]
    static extern bool EnumWindows(EnumWindowsProc callback, IntPtr extraData);

    #endregion

    #region Methodes
    // Use this for initialization
    void Start()
    {
        if (maximizeInStandaloneWin == true)
        {
            // EnumWindows calls EnumWindowsCallBack once per top-level window until the callback
            // returns false.
            EnumWindows(EnumWindowsCallBack, IntPtr.Zero);
        }
    }

    // Update is called once per frame
    void Update()
    {
        RECT activeWindowRect;
        // The bool returned by GetWindowRect is ignored.
        GetWindowRect(GetActiveWindow(), out activeWindowRect);
        Text.text = activeWindowRect.ToString() + "   GetActiveWindow: " + GetActiveWindow() + "   GetForegroundWindow: " + GetForegroundWindow();
    }

    /// <summary>
    /// Returning false stops the enumeration at the first window owned by this process, so only
    /// that window is maximized; returning true moves on to the next window.
    /// </summary>
    bool EnumWindowsCallBack(IntPtr hWnd, IntPtr lParam)
    {
        int processIDWindow;
        GetWindowThreadProcessId(hWnd, out processIDWindow);
        int currentPid = System.Diagnostics.Process.GetCurrentProcess().Id;
        if (processIDWindow == currentPid)
        {
            ShowWindow(hWnd, SW_MAXIMIZE);
            return false;
        }
        else
        {
            return true;
        }

    }

    [ContextMenu("Delete Setting")]
    public void DeleteSettings()
    {
        // Clears all PlayerPrefs, including the login saved by Settings.
        PlayerPrefs.DeleteAll();
    }

    void OnApplicationQuit()
    {
        // No explicit Save is needed here, because Unity writes PlayerPrefs to disk when the
        // application quits.
        PlayerPrefs.SetInt("Screenmanager Resolution Width", 800);
        PlayerPrefs.SetInt("Screenmanager Resolution Height", 600);
        PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
    }
    #endregion


}
