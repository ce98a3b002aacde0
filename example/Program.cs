using GTA;
using System;

// Plays the script hook's part: creates the script, which reads the .ini beside its .dll, and runs
// the game's frames through two deaths.
class Program
{
    static void Main()
    {
        Ped player = Game.Player.Character;
        player.Model = 225514697;
        Game.Stats[52740893] = 5000;
        player.Weapons.Add("PISTOL");

        new Reincarnation.Reincarnation();

        for (int i = 1; i <= 2; i++)
        {
            player.Health = 0;
            Game.Run(10000);
            Console.WriteLine("At {0}, {1}, {2}; cash stat {3}; weapons {4}; outfit {5}; cover alpha {6}", player.Position.X,
                player.Position.Y, player.Position.Z, Game.Stats[52740893], player.Weapons.Count, player.Outfit, UIRectangle.LastDrawn.A);
        }
    }
}
