/*
 * Moves the player character to a random spot inside one of the rectangles listed in the script's
 * INI file each time they come back to life after dying outside a mission. The constructor reads
 * the settings and areas, and it hooks a 100 ms tick only if at least one area parsed. The tick
 * uses the awaitingAlive flag to notice a death and then the following revival. On revival
 * DoReincarnate zeroes the current main character's cash stat, removes their weapons and picks a
 * point. It keeps the screen black while setting the player on the ground, then fades back in.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace Reincarnation
{
    public class Reincarnation : Script
    {
        #region FIELDS

        // PLAYER CONSTANTS
        const uint PLAYER_ZERO = 225514697;
        const uint PLAYER_ONE = 2602752943;
        const uint PLAYER_TWO = 2608926626;

        /// <summary>
        /// Stat hashes paired by index with the three model hashes above; SetPlayerCash selects one
        /// through GetPlayerNumber.
        /// </summary>
        const uint SP0_TOTAL_CASH = 52740893;
        const uint SP1_TOTAL_CASH = 1153264002;
        const uint SP2_TOTAL_CASH = 2373256317;

        // INI FILE
        const string INI_SETTINGS_SECTION_STRING = "SETTINGS";
        const string INI_RANDOMIZE_OUTFIT_STRING = "RANDOMIZE_OUTFIT_WHEN_RESPAWN";
        const string INI_RESPAWN_AREAS_SECTION_STRING = "RESPAWN_AREAS";
        const string INI_AREA_PREFIX_STRING = "AREA_";

        /// <summary>
        /// Defaults to true when the INI has no such key.
        /// </summary>
        bool randomizeOutfit;

        // LOGIC BOOLS
        bool awaitingAlive;

        // DATA
        List<Area> areas = new List<Area>();
        /// <summary>
        /// Shared by the area choice and both coordinate picks.
        /// </summary>
        Random rand = new Random();

        #endregion


        public Reincarnation()
        {
            // The INI sits beside the script file with only the extension changed; without it
            // nothing is loaded and the tick is never hooked.
            if (!File.Exists(Filename.Substring(0, Filename.LastIndexOf(".")) + ".ini"))
            {
                UI.ShowSubtitle("INI file does not exist.", 5000);
                return;
            }

            randomizeOutfit = Settings.GetValue<bool>(INI_SETTINGS_SECTION_STRING, INI_RANDOMIZE_OUTFIT_STRING, true);

            // Keys AREA_1 through AREA_49 are tried, and gaps are fine because missing keys come
            // back as "ERROR" and are skipped.
            for (int i = 1; i < 50; i++)
            {
                string str = Settings.GetValue(INI_RESPAWN_AREAS_SECTION_STRING, INI_AREA_PREFIX_STRING + i.ToString(), "ERROR");

                // An entry must look like "x1, y1 > x2, y2": it needs a '>' and at least two
                // commas across the whole string.
                if (str == null || str == "ERROR" || !str.Contains(">") || str.Split(',').Length < 3)
                    continue;

                // Text before '>' is one corner and text after it is the opposite corner.
                string[] splitStr = str.Split('>');
                Area area = new Area();

                string[] coordStr = splitStr[0].TrimEnd().Split(',');
                area.Start = new Vector2(float.Parse(coordStr[0].TrimEnd(), CultureInfo.InvariantCulture),
                    float.Parse(coordStr[1].TrimStart(), CultureInfo.InvariantCulture));

                coordStr = splitStr[1].TrimStart().Split(',');
                area.End = new Vector2(float.Parse(coordStr[0].TrimEnd(), CultureInfo.InvariantCulture),
                    float.Parse(coordStr[1].TrimStart(), CultureInfo.InvariantCulture));

                areas.Add(area);
            }

            // With no usable areas the tick is never attached, so the script stays idle.
            if (areas.Count > 0)
            {
                Interval = 100;
                Tick += Reincarnation_Tick;
            }
            else
            {
                UI.ShowSubtitle("No areas fouund in INI file.");
            }
        }

        /// <summary>
        /// Compares the character's model against the three model constants and returns 0, 1 or 2,
        /// or -1 for any other model.
        /// </summary>
        private int GetPlayerNumber()
        {
            uint playerHash = Function.Call<uint>(Hash.GET_ENTITY_MODEL, Game.Player.Character);

            if (playerHash == PLAYER_ZERO)  return 0;
            if (playerHash == PLAYER_ONE)   return 1;
            if (playerHash == PLAYER_TWO)   return 2;

            return -1;
        }

        /// <summary>
        /// Returns false and changes no stat when the character is not one of the three models.
        /// </summary>
        private bool SetPlayerCash(int amount)
        {
            switch (GetPlayerNumber())
            {
                case 0:
                    Function.Call(Hash.STAT_SET_INT, SP0_TOTAL_CASH, amount, true);
                    break;
                case 1:
                    Function.Call(Hash.STAT_SET_INT, SP1_TOTAL_CASH, amount, true);
                    break;
                case 2:
                    Function.Call(Hash.STAT_SET_INT, SP2_TOTAL_CASH, amount, true);
                    break;
                default:
                    return false;
            }

            return true;
        }

        private void switchFloatsIfMinHigher(ref float min, ref float max)
        {
            if (min > max)
            {
                float temp = min;
                min = max;
                max = temp;
            }
        }
        /// <summary>
        /// Example: a corner X of 100 and an opposite corner X of -50 become the range -50 to 100,
        /// and NextDouble 0.4 gives 0.4 * 150 - 50 = 10.
        /// </summary>
        private float randFloat(float min, float max)
        {
            return (float)rand.NextDouble() * (max - min) + min;
        }

        private void DoReincarnate(Ped playerPed)
        {
            SetPlayerCash(0);

            playerPed.Weapons.RemoveAll();

            // The upper bound is exclusive, so every index from 0 to Count - 1 can be picked.
            int areaIndex = rand.Next(0, areas.Count);

            float xMin = areas[areaIndex].Start.X;
            float xMax = areas[areaIndex].End.X;
            switchFloatsIfMinHigher(ref xMin, ref xMax);
            float xTarget = randFloat(xMin, xMax);

            float yMin = areas[areaIndex].Start.Y;
            float yMax = areas[areaIndex].End.Y;
            switchFloatsIfMinHigher(ref yMin, ref yMax);
            float yTarget = randFloat(yMin, yMax);

            World.GetGroundHeight(new Vector2(xTarget, yTarget));
            Vector3 endPos = new Vector3(xTarget, yTarget, World.GetGroundHeight(new Vector2(xTarget, yTarget)));

            // Waits for the game's own respawn fade-in to begin; Wait yields a frame each pass, so
            // the game keeps running.
            while (!Game.IsScreenFadingIn)
            {
                Wait(1);
            }

            UIRectangle rect = new UIRectangle(new Point(0, 0), Game.ScreenResolution, Color.Black);

            // For the whole fade a full-screen black rectangle hides the move, and the player is
            // placed again each frame at the latest ground height.
            while (Game.IsScreenFadingIn)
            {
                rect.Draw();
                Function.Call((Hash)0x4145A4C44FF3B5A6, World.RenderingCamera.Handle, 0.99f);
                endPos = new Vector3(xTarget, yTarget, World.GetGroundHeight(new Vector2(xTarget, yTarget)));
                playerPed.Position = endPos;
                Wait(1);
            }

            if (randomizeOutfit)
                playerPed.RandomizeOutfit();

            // A ground height of zero is treated as terrain not yet loaded, so the player keeps
            // being re-placed until a real height comes back, or for 300 frames where none comes, as
            // over water.
            int frames = 0;
            while (endPos.Z == 0 && frames++ < 300)
            {
                rect.Draw();
                endPos = new Vector3(xTarget, yTarget, World.GetGroundHeight(new Vector2(xTarget, yTarget)));
                playerPed.Position = endPos;
                Wait(1);
            }

            // Alpha runs 254, 252 and so on down to 2, so the overlay clears over 127 frames.
            for (int i = 254; i > 0; i -= 2)
            {
                rect.Color = Color.FromArgb(i, Color.Black);
                rect.Draw();
                Wait(1);
            }
        }

        private void Reincarnation_Tick(object sender, EventArgs e)
        {
            // Deaths during a mission are ignored, and awaitingAlive is not set then.
            if (Game.MissionFlag)
                return;

            Ped playerPed = Game.Player.Character;

            if (!playerPed.Exists())
                return;

            // Two-step state: a death sets the flag, and the first tick that sees the player alive
            // again clears it and relocates them once.
            if (awaitingAlive)
            {
                if (playerPed.IsAlive)
                {
                    awaitingAlive = false;
                    DoReincarnate(playerPed);
                }
            }
            else
            {
                if (playerPed.IsDead)
                    awaitingAlive = true;
            }
        }

        /// <summary>
        /// Opposite corners of a rectangle in world X and Y; either corner may hold the smaller
        /// values because DoReincarnate orders each axis.
        /// </summary>
        class Area
        {
            public Vector2 Start;
            public Vector2 End;

            public Area()
            {
            }

            public Area(Vector2 start, Vector2 end)
            {
                Start = start;
                End = end;
            }
        }
    }
}
