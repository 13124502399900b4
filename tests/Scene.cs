using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The small scene most tests start from: an empty engine, the managers, ground whose top is at
/// y 0 and the player standing on it.
/// </summary>
public static class Scene
{
    public static CharacterMove PlayerOnGround(float x = 0f, int health = 5)
    {
        Engine.Clear();
        Level.Managers(health);
        Level.Block("Ground", new Vector3(0f, -0.5f), 80f, 1f);
        CharacterMove player = Level.Player(new Vector3(x, 0.5f));
        Engine.Run(2);
        return player;
    }

    public static Rigidbody2D Body(this CharacterMove player) => player.GetComponent<Rigidbody2D>();

    public static void Press(string button, int frames = 1)
    {
        Input.PressButton(button);
        Engine.Run(frames);
    }
}
