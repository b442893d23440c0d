using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens the main menu, then runs one typed command a line from standard input until quit or the
/// end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Run(0.5f);
        Console.WriteLine("Cube Dungeon. Commands: click tap drag swipe press release hover key wait show quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = Host.Do(line);
            if (output.Length > 0) Console.WriteLine(output);
            if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
        }
    }
}
