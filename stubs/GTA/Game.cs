// A stand-in for the game: one player ped, its death cycle, the ground loading in and the frames
// that a host runs.
using System;
using System.Collections.Generic;
using System.Drawing;
using GTA.Math;

namespace GTA
{
    public static class Game
    {
        public static readonly Vector3 HospitalPosition = new Vector3(300, -1400, 30);
        public static readonly Dictionary<uint, int> Stats = new Dictionary<uint, int>();
        internal static readonly List<Script> Scripts = new List<Script>();
        internal static readonly Random Rand = new Random();

        static int diedAt, fadeInAt;

        static Game()
        {
            Reset();
        }

        public static int Time { get; private set; }
        public static Player Player { get; private set; }
        public static bool MissionFlag;
        public static readonly Size ScreenResolution = new Size(1280, 720);

        // The fade-in lasts a second.
        public static bool IsScreenFadingIn { get { return fadeInAt >= 0 && Time >= fadeInAt && Time < fadeInAt + 1000; } }

        // Starts afresh: time 0, a new living player, no scripts, stats or mission.
        public static void Reset()
        {
            Time = 0;
            diedAt = fadeInAt = -1;
            Scripts.Clear();
            Stats.Clear();
            MissionFlag = false;
            Player = new Player();
            World.LoadedAt = 0;
            UIRectangle.LastDrawn = Color.Empty;
        }

        // Runs frames for ms of game time, raising each script's Tick every Interval ms.
        public static void Run(int ms)
        {
            int end = Time + ms;
            while (Time < end)
            {
                Step();
                foreach (Script script in Scripts)
                {
                    if (Time >= script.NextTick)
                    {
                        script.NextTick = Time + script.Interval;
                        script.RaiseTick();
                    }
                }
            }
        }

        // One frame of 16 ms: three seconds after a death the player is alive at the hospital with the
        // screen faded out, and a second later the screen fades in.
        internal static void Step()
        {
            Time += 16;
            Ped ped = Player.Character;

            if (diedAt < 0 && ped.IsDead)
            {
                diedAt = Time;
            }
            else if (diedAt >= 0 && Time >= diedAt + 3000)
            {
                diedAt = -1;
                ped.Health = 200;
                ped.Position = HospitalPosition;
                fadeInAt = Time + 1000;
            }
        }
    }

    public class Player
    {
        public readonly Ped Character = new Ped();
    }

    public class Ped
    {
        Vector3 position = new Vector3(0, 0, 30);

        public uint Model;
        public int Health = 200;
        public int Outfit;
        public readonly WeaponCollection Weapons = new WeaponCollection();

        public bool IsDead { get { return Health <= 0; } }
        public bool IsAlive { get { return !IsDead; } }

        // A move far away unloads the ground, which loads again after longer than the fade-in.
        public Vector3 Position
        {
            get { return position; }
            set
            {
                if (System.Math.Abs(value.X - position.X) > 300 || System.Math.Abs(value.Y - position.Y) > 300)
                    World.LoadedAt = Game.Time + 1500;
                position = value;
            }
        }

        public bool Exists()
        {
            return true;
        }

        public void RandomizeOutfit()
        {
            Outfit = (Outfit + 1 + Game.Rand.Next(9)) % 10;
        }
    }

    public class WeaponCollection : List<string>
    {
        public void RemoveAll()
        {
            Clear();
        }
    }

    public class Camera
    {
        public int Handle = 1;
    }

    public static class World
    {
        internal static int LoadedAt;

        public static Camera RenderingCamera { get { return new Camera(); } }

        // No ground is found while it loads, nor over the sea south of y -3000.
        public static float GetGroundHeight(Vector2 position)
        {
            if (Game.Time < LoadedAt || position.Y < -3000)
                return 0;

            return 40 + (position.X + position.Y) / 1000;
        }
    }
}
