// The host's part: it builds the first scene with the game's starter, runs frames until the start
// has settled, prints what it reached, quits and exits.
using System;
using Game;
using Lanvivia.Hierarchy;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        GameInitialiser initialiser = null;
        Host.AddScene("Main", () => initialiser = new GameObject("Initialiser").AddComponent<GameInitialiser>());
        Host.Start("Main");
        Host.Step(10);

        Transform root = LanviviaRoot.Instance.transform;
        Console.WriteLine("Started scene " + initialiser.gameObject.scene.name + " with asset scene " + initialiser.AssetScene.Name + " active, and root " + root.name);
        foreach (Transform child in root)
        {
            Console.WriteLine("  " + child.name);
            foreach (Transform manager in child)
            {
                Console.WriteLine("    " + manager.name);
            }
        }

        Host.Quit();
        return Host.LoggedErrors.Count == 0 ? 0 : 1;
    }
}
