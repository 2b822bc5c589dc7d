using System;

/// <summary>The start: loads "Menu" and plays the input lines from standard input until quit.</summary>
public static class Program
{
    public static void Main()
    {
        Game.Boot();
        string line;
        while (!Game.Quit && (line = Console.ReadLine()) != null)
        {
            try { Game.Execute(line, Console.Out); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
    }
}
