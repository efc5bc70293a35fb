/*
 * Keeps user settings in two key maps: defaults, which are never saved, and set or loaded values,
 * which Get prefers. Load replaces the values with those read from the file, and Save writes them
 * back. Each value is turned to and from text by its type's TypeDescriptor converter in the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace GCraoLib.Configuration
{
    /// <summary>
    /// User settings by key: a value that was set or loaded wins over its default. Save writes one
    /// line a value (key, type, value) to a file beside the program, so each value keeps its type.
    /// </summary>
    public static class UserSettings
    {
        public static readonly string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserSettings.txt");

        private static readonly Dictionary<string, object> _defaults = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static void DefineDefault(string key, object value)
        {
            _defaults[key] = value;
        }

        public static object Get(string key)
        {
            object value;
            // Short-circuit order makes a set or loaded value hide the default; a key in neither
            // map gives null.
            if (_values.TryGetValue(key, out value) || _defaults.TryGetValue(key, out value))
                return value;
            return null;
        }

        public static void Set(string key, object value)
        {
            _values[key] = value;
        }

        public static void Load()
        {
            // Values set before Load are dropped even when no file exists.
            _values.Clear();
            if (!File.Exists(FileName))
                return;
            foreach (string line in File.ReadAllLines(FileName))
            {
                string[] parts = line.Split('\t');
                Type type = Type.GetType(parts[1]);
                // The type named on the line picks the converter, so the value comes back as the
                // type it was saved as.
                _values[parts[0]] = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(parts[2]);
            }
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in _values)
            {
                Type type = pair.Value.GetType();
                // The assembly-qualified name lets Type.GetType in Load find the type again.
                lines.Add(pair.Key + '\t' + type.AssemblyQualifiedName + '\t' + TypeDescriptor.GetConverter(type).ConvertToInvariantString(pair.Value));
            }
            File.WriteAllLines(FileName, lines.ToArray());
        }
    }
}
