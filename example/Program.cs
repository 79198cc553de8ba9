using System;
using System.Linq;
using Jalmeria.Save;
using Jalmeria.UI;
using UnityEngine;

namespace Jalmeria.Example
{
    /// <summary>
    /// The start: a new survival game from the title menu with the given seed, then the given number
    /// of turns ended with the end-turn handler, printing what the player sees.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string seed = args.Length > 0 ? args[0] : "1234";
            int turns = args.Length > 1 ? int.Parse(args[1]) : 2;

            Scenes.Start();
            Play.NewSurvivalGame(seed);
            Console.WriteLine(Report.Island());
            Console.WriteLine(Report.Village());
            for (int i = 0; i < turns; i++)
            {
                Play.EndTurn();
                Console.WriteLine(Report.Journal());
                Console.WriteLine(Report.Village());
            }
            return 0;
        }
    }
}
