/*
 * Looks up localized text from a Strings.txt key file next to the program, loaded on first use,
 * and wraps Unity's debug log with an optional tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace MyClasses
{
    public static class MyLocalizationManager
    {
        static Dictionary<string, string> texts;

        /// <summary>The key's text, or the key itself when it has none.</summary>
        public static string LoadKey(string key)
        {
            // Lines without '=' are skipped, and only the first '=' splits a line, so "_A=x=y"
            // maps "_A" to "x=y". A duplicate key or a missing file throws and leaves texts null
            // for the next call.
            texts ??= File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Strings.txt"))
                .Where(line => line.Contains('='))
                .Select(line => line.Split('=', 2))
                .ToDictionary(pair => pair[0], pair => pair[1]);
            return texts.TryGetValue(key, out string text) ? text : key;
        }
    }

    public static class PhoenixDebug
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void Log(string tag, string message)
        {
            Debug.Log("[" + tag + "] " + message);
        }
    }
}
