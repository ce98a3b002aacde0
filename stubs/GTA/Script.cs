// A stand-in for the game's script hook: scripts, their settings, natives and the screen, which here
// is the console.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace GTA
{
    public abstract class Script
    {
        internal int NextTick;

        // Each script gets its .dll's path and the settings in the .ini of that name beside it.
        protected Script()
        {
            Filename = GetType().Assembly.Location;
            Settings = new ScriptSettings(Path.ChangeExtension(Filename, ".ini"));
            Game.Scripts.Add(this);
        }

        public readonly string Filename;
        public readonly ScriptSettings Settings;
        public int Interval { get; set; }
        public event EventHandler Tick;

        internal void RaiseTick()
        {
            if (Tick != null)
                Tick(this, EventArgs.Empty);
        }

        // The game runs at least one frame, ms of game time, before the script goes on; no Tick is
        // raised meanwhile.
        public static void Wait(int ms)
        {
            int end = Game.Time + ms;
            do
            {
                Game.Step();
            } while (Game.Time < end);
        }
    }

    public class ScriptSettings
    {
        Dictionary<string, string> values = new Dictionary<string, string>();

        // Reads "[SECTION]" and "KEY = VALUE" lines; a missing file gives empty settings.
        internal ScriptSettings(string path)
        {
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string trimmed = line.Trim();
                int equals = trimmed.IndexOf('=');

                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                    section = trimmed.Trim('[', ']').Trim();
                else if (equals > 0)
                    values[section + "]" + trimmed.Substring(0, equals).Trim()] = trimmed.Substring(equals + 1).Trim();
            }
        }

        public T GetValue<T>(string section, string name, T defaultValue)
        {
            string value;
            try
            {
                if (values.TryGetValue(section + "]" + name, out value))
                    return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (FormatException)
            {
            }

            return defaultValue;
        }
    }

    public static class UI
    {
        public static void ShowSubtitle(string message, int duration = 2500)
        {
            Console.WriteLine(message);
        }
    }

    public class UIRectangle
    {
        // The colour drawn last, so that a host can see the cover fade out.
        public static Color LastDrawn;

        public Color Color;

        public UIRectangle(Point position, Size size, Color color)
        {
            Color = color;
        }

        public void Draw()
        {
            LastDrawn = Color;
        }
    }
}

namespace GTA.Native
{
    public enum Hash : ulong
    {
        GET_ENTITY_MODEL = 1,
        STAT_SET_INT = 2,
    }

    // GET_ENTITY_MODEL gives the ped's model and STAT_SET_INT stores a stat; any other native
    // changes nothing.
    public static class Function
    {
        public static void Call(Hash hash, params object[] arguments)
        {
            Call<object>(hash, arguments);
        }

        public static T Call<T>(Hash hash, params object[] arguments)
        {
            if (hash == Hash.GET_ENTITY_MODEL)
                return (T)(object)((Ped)arguments[0]).Model;
            if (hash == Hash.STAT_SET_INT)
                Game.Stats[(uint)arguments[0]] = (int)arguments[1];

            return default(T);
        }
    }
}

namespace GTA.Math
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
