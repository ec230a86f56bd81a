// The start: builds the scene, then runs the engine stand-in's frames as the typed commands say.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Engine.Frame();
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null)
        {
            string reply = Scene.Command(line);
            if (!string.IsNullOrEmpty(reply)) Console.WriteLine(reply.TrimEnd());
        }
    }
}
