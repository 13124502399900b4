using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the host that the engine would be: builds the level, then reads lines
/// "FRAMES [HORIZONTAL [VERTICAL]] [BUTTON...]" from standard input, holds the stick for FRAMES
/// frames with the buttons pressed on the first of them, and prints a status line after each.
/// </summary>
public static class Program
{
    private static readonly string[] buttons = { "Jump", "Dash", "SwitchHighlight", "FollowPlayerMode" };

    public static void Main()
    {
        Level.Build();
        GameManager gameManager = GameManager.Instance;
        CharacterMove player = UnityEngine.Object.FindObjectOfType<CharacterMove>();
        TimeFreezer weapon = UnityEngine.Object.FindObjectOfType<TimeFreezer>();
        Door door = UnityEngine.Object.FindObjectOfType<Door>();
        int frame = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float[] stick = words.Skip(1).TakeWhile(w => !buttons.Contains(w)).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : float.NaN).ToArray();
            string[] pressed = words.Skip(1 + stick.Length).ToArray();
            if (words.Length == 0 || !int.TryParse(words[0], out int frames) || frames < 0 || stick.Length > 2 || stick.Any(float.IsNaN) || pressed.Any(b => !buttons.Contains(b)))
            {
                Console.Error.WriteLine("cannot read line, skipped: " + line);
                continue;
            }
            Input.SetAxis("Horizontal", stick.Length > 0 ? stick[0] : 0);
            Input.SetAxis("Vertical", stick.Length > 1 ? stick[1] : 0);
            foreach (string button in pressed)
            {
                Input.PressButton(button);
            }
            for (int i = 0; i < frames && SceneManager.GetActiveScene().buildIndex == 0; i++, frame++)
            {
                Engine.Frame();
            }
            Vector3 position = player.transform.position;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "frame {0} player ({1:F2}, {2:F2}) {3} grounded {4} health {5} checkpoint {6} energy {7:F2} weapon on {8} door {9} scene {10}",
                frame, position.x, position.y, player.currentPlayerstate, player.grounded, gameManager.currentHealth,
                gameManager.currentCheckpoint == null ? "none" : gameManager.currentCheckpoint.transform.position.x.ToString(CultureInfo.InvariantCulture),
                gameManager.currentTimestopEnergy, weapon.followingObject == null ? "none" : weapon.followingObject.name,
                door.doorOpen ? "open" : "closed", SceneManager.GetActiveScene().buildIndex));
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                Console.WriteLine("the exit loaded scene 1: the level is done");
                return;
            }
        }
    }
}
