// The host's part: it builds the first scene with the game's starter, runs frames until the start
// has settled, prints what it reached, plays a finger across the screen, quits and exits.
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

        initialiser.TouchManager.OnTouchEnd += touch => Console.WriteLine("Finger " + touch.FingerId + " lifted, moved " + touch.DeltaPositionFromTouchStart);
        foreach (var (phase, x) in new[] { (TouchPhase.Began, 100f), (TouchPhase.Moved, 160f), (TouchPhase.Ended, 160f) })
        {
            Host.SetTouches((0, phase, new Vector2(x, 100f), 0f));
            Host.Step();
        }

        Host.Quit();
        return Host.LoggedErrors.Count == 0 ? 0 : 1;
    }
}
