// The host's short run: plays the engine's part for one session of the game.
using System;
using System.Linq;
using Doozy.Engine.UI;
using MergeAirCraft;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Start builds the prefabs and loads MergeScene; half a second of frames then runs before
        // the board is read.
        Scenes.Start();
        Scenes.Run(0.5f);
        PrintBoard("Hangar loaded");

        // Drag spends three 0.02 s steps pressing on seat 0, moving to seat 1 and releasing; a
        // second of frames follows before printing.
        Scenes.Drag(AirPort.Instance.Seats[0], AirPort.Instance.Seats[1]);
        Scenes.Run(1f);
        PrintBoard("After dragging seat0 onto seat1");

        MainUI.Instance.OnClickStartGame(0);
        var partner = UIPopup.VisiblePopups.LastOrDefault();
        // Invokes the first button of the last visible popup; with no popup, the null-conditional
        // skips the call.
        partner?.Data.Buttons[0]();
        Scenes.Run(0.5f);
        Console.WriteLine($"Game scene: {GameUI.Instance.levelText.text}, tutorial \"{Tutorials.tutorial}\"");
        // Keeps the pointer pressed at world point (0, -6) for the whole level.
        Input.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(0, -6)), true);
        // At most 30000 steps of 0.02 s, which is 600 s of game time; a continue offer is answered
        // with give-up, so the loop ends once the game-over panel shows.
        for (int i = 0; i < 30000 && !GameUI.Instance.gameOverPanel.activeSelf; i++)
        {
            if (GameUI.Instance.continuePanel.activeSelf)
            {
                GameUI.Instance.OnClickGiveUp();
            }
            EngineLoop.Step(0.02f);
        }
        Input.SetMouse(Vector3.zero, false);
        Console.WriteLine($"Result: {GameUI.Instance.resultText.text}, next level {SaveData.PlayerData.CurPlayingLevel}");

        GameUI.Instance.OnClickHome();
        Scenes.Run(0.5f);
        PrintBoard("Back in the hangar");
        Application.Quit();
    }

    static void PrintBoard(string title)
    {
        Console.WriteLine(title + ":");
        var grids = GridManager.Instance.Grids;
        // Seats is indexed by grid index, so it must hold at least as many entries as Grids.
        for (int i = 0; i < grids.Count; i++)
        {
            var seat = AirPort.Instance.Seats[i];
            Console.WriteLine($"  seat{i}: {grids[i].M_ContentType} level {grids[i].ContentLevel} (seat shows {seat.Type} level {seat.Level})");
        }
    }
}
