using System;
using UnityEngine;

/// <summary>
/// Does Unity's part: loads the scene, runs frames and passes the player's typed commands.
/// Arguments: the size (Small, Medium or Big; Small when none) and, optionally, the number of
/// shuffle moves.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        LevelSize size = args.Length > 0 ? Enum.Parse<LevelSize>(args[0], true) : LevelSize.Small;
        int shuffleMoves = args.Length > 1 ? int.Parse(args[1]) : 100;

        Scene.Load(size, shuffleMoves);
        for (int i = 0; i < 3000 && !LevelManager.instance.shuffled; i++)
        {
            Engine.Frame();
        }
        Scene.Execute("show");

        string line;
        while ((line = Console.ReadLine()) != null && Scene.Execute(line))
        {
        }
    }
}
