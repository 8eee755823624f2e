// Starts the app the way Unity's player would, then reads one command a line from standard input
// (show, click, type, key, drag, swipe, wait, scene, quit) and prints the screen after each.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] aArgs)
    {
        using App tApp = new App(aArgs);
        Console.WriteLine(tApp.Show());
        string tLine;
        while ((tLine = Console.ReadLine()) != null && tLine.Trim() != "quit")
        {
            Console.WriteLine("> " + tLine);
            try { Console.WriteLine(tApp.Do(tLine)); }
            catch (ArgumentException e) { Console.WriteLine("?? " + e.Message + "\n"); }
            if (Engine.QuitRequested) break;
        }
        return 0;
    }
}
