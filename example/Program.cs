// The host's part: Unity itself cannot run here, so this program does what the engine would do for the
// game's scripts: it builds the scenes the game loads by name, runs the frame loop and reads the
// player's input as text lines (see Host for the commands).
using System;

public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while (!UnityEngine.Application.IsQuitRequested && (line = Console.ReadLine()) != null)
        {
            var output = Host.Run(line);
            if (output.Length > 0) Console.Write(output);
        }
    }
}
