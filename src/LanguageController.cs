/*
 * Looks up a UI string by key in one of two fixed tables: Russian when the system language is
 * Russian, English otherwise. A key missing from the chosen table throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LanguageController
{
    static readonly Dictionary<string, string> en = new Dictionary<string, string>
    {
        { "share", "Play the guitar with me:" },
        { "app_name", "Guitar" },
    };

    static readonly Dictionary<string, string> ru = new Dictionary<string, string>
    {
        { "share", "Играй на гитаре со мной:" },
        { "app_name", "Гитара" },
    };

    public static string GetString(string key)
    {
        return (Application.systemLanguage == SystemLanguage.Russian ? ru : en)[key];
    }
}
