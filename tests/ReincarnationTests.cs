using GTA;
using GTA.Math;
using System;
using System.Globalization;
using System.IO;
using Xunit;

public class ReincarnationTests
{
    const uint SP0_TOTAL_CASH = 52740893;
    const uint SP1_TOTAL_CASH = 1153264002;
    /// <summary>
    /// One square from (1000, 1000) to (1200, 1200), which IsInside checks against.
    /// </summary>
    const string AREA = "[RESPAWN_AREAS]\nAREA_1 = 1000, 1000 > 1200, 1200\n";

    // Writes the .ini beside the script's .dll, or removes it, starts the game afresh and creates
    // the script as the hook would; gives what it showed on screen.
    static string Start(string ini)
    {
        string path = Path.ChangeExtension(typeof(Reincarnation.Reincarnation).Assembly.Location, ".ini");
        // Deleting first means a null ini leaves no file behind from an earlier test.
        File.Delete(path);
        if (ini != null)
            File.WriteAllText(path, ini);

        // Reset runs before the script is created, because it clears Game.Scripts and would drop a
        // script registered earlier.
        Game.Reset();
        // The player's system writes decimals with a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        StringWriter screen = new StringWriter();
        // UI.ShowSubtitle writes to the console, so this captures the script's subtitles.
        Console.SetOut(screen);
        new Reincarnation.Reincarnation();
        return screen.ToString();
    }

    static Ped Die()
    {
        Game.Player.Character.Health = 0;
        // The stub respawns the player 3000 ms after death, and the ground loads 1500 ms after the
        // move to the hospital, so 10000 ms leaves room for the script to finish.
        Game.Run(10000);
        return Game.Player.Character;
    }

    static bool IsInside(Vector3 position, float xMin, float yMin, float xMax, float yMax)
    {
        return position.X >= xMin && position.X <= xMax && position.Y >= yMin && position.Y <= yMax;
    }

    [Fact]
    public void StartReadsEveryUsableAreaPastGapsAndMalformedValues()
    {
        // AREA_1 is malformed and AREA_3 is missing; AREA_2 uses a decimal point under the de-DE
        // culture, and AREA_4 gives its corners in reverse order.
        Start("[RESPAWN_AREAS]\nAREA_1 = nowhere\nAREA_2 = 1000.5, 1000 > 1200, 1200\nAREA_4 = -1800, 700 > -2000, 500\n");

        int first = 0, second = 0;
        for (int i = 0; i < 30; i++)
        {
            Vector3 position = Die().Position;
            first += IsInside(position, 1000, 1000, 1200, 1200) ? 1 : 0;
            second += IsInside(position, -2000, 500, -1800, 700) ? 1 : 0;
        }

        Assert.Equal(30, first + second);
        Assert.True(first > 0 && second > 0);
    }

    [Theory]
    [InlineData(null, "INI file does not exist.")]
    [InlineData("[RESPAWN_AREAS]\nAREA_1 = 1000 > 1200\n", "No areas fouund in INI file.")]
    public void StartStaysIdleWithoutUsableArea(string ini, string subtitle)
    {
        Assert.Contains(subtitle, Start(ini));
        Assert.Equal(Game.HospitalPosition, Die().Position);
    }

    [Fact]
    public void ReincarnationResetsKnownCharacter()
    {
        Start("[SETTINGS]\nRANDOMIZE_OUTFIT_WHEN_RESPAWN = true\n" + AREA);
        Game.Player.Character.Model = 225514697;
        Game.Player.Character.Weapons.Add("PISTOL");
        Game.Stats[SP0_TOTAL_CASH] = 5000;
        Game.Stats[SP1_TOTAL_CASH] = 7000;

        Ped player = Die();

        Assert.Equal(0, Game.Stats[SP0_TOTAL_CASH]);
        Assert.Equal(7000, Game.Stats[SP1_TOTAL_CASH]);
        Assert.Empty(player.Weapons);
        Assert.True(IsInside(player.Position, 1000, 1000, 1200, 1200));
        // World.GetGroundHeight returns 0 while the ground loads, so a match means the script read
        // the height after loading.
        Assert.Equal(World.GetGroundHeight(new Vector2(player.Position.X, player.Position.Y)), player.Position.Z);
        Assert.NotEqual(0, player.Outfit);
        Assert.Equal(2, UIRectangle.LastDrawn.A);
    }

    [Fact]
    public void ReincarnationKeepsOutfitWhenIniSaysSo()
    {
        Start("[SETTINGS]\nRANDOMIZE_OUTFIT_WHEN_RESPAWN = false\n" + AREA);

        Ped player = Die();

        Assert.True(IsInside(player.Position, 1000, 1000, 1200, 1200));
        Assert.Equal(0, player.Outfit);
    }

    [Fact]
    public void ReincarnationLeavesDeathDuringMissionAlone()
    {
        Start(AREA);
        Game.MissionFlag = true;

        Assert.Equal(Game.HospitalPosition, Die().Position);
    }

    [Fact]
    public void ReincarnationMovesUnknownModelWithoutWritingCash()
    {
        Start(AREA);

        Ped player = Die();

        // The model stays at its default 0, so no cash stat is written.
        Assert.Empty(Game.Stats);
        Assert.True(IsInside(player.Position, 1000, 1000, 1200, 1200));
    }

    [Fact]
    public void ReincarnationEndsOverWaterWithoutGround()
    {
        Start("[RESPAWN_AREAS]\nAREA_1 = 0, -3500 > 100, -3400\n");

        // South of y -3000 the stub finds no ground, yet the cover still ends at alpha 2.
        Assert.Equal(0, Die().Position.Z);
        Assert.Equal(2, UIRectangle.LastDrawn.A);
    }
}
