// The host's short run: plays the engine's part for one session of the game.
using System;
using MergeAirCraft;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Scenes.Run(0.5f);
        PrintBoard();
    }

    static void PrintBoard()
    {
        var grids = GridManager.Instance.Grids;
        for (int i = 0; i < grids.Count; i++)
        {
            var seat = AirPort.Instance.Seats[i];
            Console.WriteLine($"seat{i}: {grids[i].M_ContentType} level {grids[i].ContentLevel} (seat shows {seat.Type} level {seat.Level})");
        }
    }
}
