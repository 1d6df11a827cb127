using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The player: loads scene 0 and runs its frames in real time, about 30 a second, in a terminal.
/// The Left and Right arrows are the game's controls; Escape leaves.
/// </summary>
public static class Program
{
    static bool quit;

    public static void Main()
    {
        // Debug.Log goes to the player log, not over the screen.
        Console.SetError(new StreamWriter(Path.Combine(Path.GetTempPath(), "Player.log")) { AutoFlush = true });
        Application.quitting += () => quit = true;
        SceneManager.buildScenes.Add(MainScene.Build);
        SceneManager.LoadScene(0);

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        int drawnSecond = -1;
        Console.CursorVisible = false;
        while (!quit)
        {
            bool pressed = false;
            while (Console.KeyAvailable)
            {
                ConsoleKey key = Console.ReadKey(true).Key;
                if (key == ConsoleKey.Escape)
                {
                    quit = true;
                }
                else if (key == ConsoleKey.LeftArrow || key == ConsoleKey.RightArrow)
                {
                    Input.Press(key == ConsoleKey.LeftArrow ? KeyCode.LeftArrow : KeyCode.RightArrow);
                    pressed = true;
                }
            }
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            if (pressed || (int)now != drawnSecond)
            {
                drawnSecond = (int)now;
                Console.Clear();
                Console.Write(Engine.Draw());
            }
            Thread.Sleep(33);
        }
        Console.CursorVisible = true;
    }
}
