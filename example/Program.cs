// The start program: plays Unity's part and no more. It builds the scene, runs its first frame,
// then reads one command a line from standard input, runs it in game time and prints what the
// screen shows. It ends at the end of input or when the game quits.
using System;
using UnityEngine;

static class Program
{
    static void Main()
    {
        Scene scene = new Scene();
        scene.Wait(Scene.FrameTime);
        Console.WriteLine(scene.Screen());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                scene.Run(line);
            }
            catch (Exception e)
            {
                // As Unity does, a script's exception is logged and the game goes on.
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
            Console.WriteLine(scene.Screen());
        }
        // As the engine does when the game closes.
        PlayerPrefs.Save();
    }
}
