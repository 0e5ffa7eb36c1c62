// Stand-in for the Unity engine: the app, its phone and its log. Not Unity's code; only what the
// scripts, the example and the tests call.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum SystemLanguage { English, Japanese }

    public enum RuntimePlatform { Android }

    public enum KeyCode { Escape }

    public static class Application
    {
        // The machine's culture: LANG=ja_JP.UTF-8 gives Japanese, anything else English.
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;

        // The phone the game is made for.
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        public static void Quit() => Player.Quit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && Player.backKey;
    }

    public static class Screen
    {
        public static bool fullScreen = true;
        public static Rect safeArea => new Rect(0, 0, 750, 1334);
    }
}
