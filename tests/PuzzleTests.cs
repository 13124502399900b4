/*
 * Exercises the door, button and rotator puzzle components inside a scene of ground and a standing
 * player, by building small layouts with the Level helpers and advancing frames with Engine.Run
 * before asserting state. Button and Rotator build the pieces that several tests share. Components
 * are added before their settings are assigned, and the tests always run a couple of frames before
 * the first assertion so the new objects can settle.
 */
using UnityEngine;
using Xunit;

public class PuzzleTests
{
    /// <summary>
    /// Builds a button object named after its component type, with a 1 by 0.3 box collider. Placing
    /// it at y 0.15 makes the box span y 0 to 0.3, so it rests on the ground top at y 0 that Scene
    /// builds.
    /// </summary>
    private static T Button<T>(Transform parent, Vector3 position) where T : MonoBehaviour
    {
        GameObject button = Level.Make(typeof(T).Name, position, "Untagged", parent);
        Level.Shape<BoxCollider2D>(button, 1f, 0.3f, true);
        button.AddComponent<SpriteRenderer>();
        return button.AddComponent<T>();
    }

    [Fact]
    public void PermanentButtonOpensTheDoorForGoodAndLetsThePlayerThrough()
    {
        CharacterMove player = Scene.PlayerOnGround();
        Door door = Level.ButtonAndDoor(new Vector3(2f, 0.15f), new Vector3(4f, 1.5f));
        // The door must still be closed and solid before the player moves, so the later opening
        // can only come from the button press.
        Engine.Run(2);
        Assert.False(door.doorOpen);
        Assert.True(door.GetComponent<BoxCollider2D>().enabled);

        // The player starts at x 0 and walks right over the button at x 2. After the door at x 4
        // opens, the last check needs the player past x 5, which means the player went through the
        // doorway.
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(25);
        Assert.True(door.doorOpen);
        Assert.False(door.GetComponent<BoxCollider2D>().enabled);
        Assert.False(door.GetComponent<SpriteRenderer>().enabled);
        Engine.Run(30);
        Assert.True(player.transform.position.x > 5f);
        // The door stays open after the player has left the button, which marks the permanent
        // kind.
        Assert.True(door.doorOpen);
    }

    [Fact]
    public void DoorOpensOnlyWhileEveryButtonIsPressedAndPressureButtonsRelease()
    {
        CharacterMove player = Scene.PlayerOnGround();
        GameObject handle = Level.Make("HandleButtons", Vector3.zero);
        // The player starts at x 0, so this pressure button is held from the first frames while
        // the timed one at x 10 is not.
        PressureButton pressure = Button<PressureButton>(handle.transform, new Vector3(0f, 0.15f));
        TimedButton timed = Button<TimedButton>(handle.transform, new Vector3(10f, 0.15f));
        Engine.Set(timed, "pressedTime", 1f);
        GameObject doorObject = Level.Block("Wall", new Vector3(30f, 1.5f), 0.5f, 3f);
        Door door = doorObject.AddComponent<Door>();
        // The HandleButtons component sits on the parent of both buttons, and the door opens only
        // once all of them are pressed.
        Engine.Set(handle.AddComponent<HandleButtons>(), "relatedDoor", door);
        Engine.Run(3);
        Assert.True(pressure.buttonPressed);
        Assert.False(door.doorOpen);

        timed.buttonPressed = true;
        Engine.Run(1);
        Assert.True(door.doorOpen);
        // Moving the player off to x -3 releases the pressure button, and the door closes again in
        // the same two frames.
        player.transform.position = new Vector3(-3f, 0.5f);
        Engine.Run(2);
        Assert.False(pressure.buttonPressed);
        Assert.False(door.doorOpen);
    }

    [Fact]
    public void TimedButtonStaysPressedForItsTimeAndAFrozenButtonHoldsItsChange()
    {
        CharacterMove player = Scene.PlayerOnGround();
        TimedButton timed = Button<TimedButton>(null, new Vector3(0f, 0.15f));
        Engine.Set(timed, "pressedTime", 1f);
        PressureButton pressure = Button<PressureButton>(null, new Vector3(20f, 0.15f));
        Engine.Run(2);
        // The player started on the timed button and is moved off here. The button is still
        // pressed after 40 frames and released after 15 more, which brackets its one-second
        // pressedTime.
        player.transform.position = new Vector3(-3f, 0.5f);
        Engine.Run(40);
        Assert.True(timed.buttonPressed);
        Engine.Run(15);
        Assert.False(timed.buttonPressed);

        // A timeStopFloat of 0 freezes the button, so even a player standing on it does not press
        // it until the value returns to 1.
        pressure.timeStopFloat = 0f;
        player.transform.position = new Vector3(20f, 0.5f);
        Engine.Run(5);
        Assert.False(pressure.buttonPressed);
        pressure.timeStopFloat = 1f;
        Engine.Run(1);
        Assert.True(pressure.buttonPressed);

        // While the timed button is held, its SpriteRenderer shows exactly the assigned
        // pressedSprite instance.
        timed.pressedSprite = new Sprite(new Rect(0, 0, 100, 30));
        player.transform.position = new Vector3(0f, 0.5f);
        Engine.Run(60);
        Assert.True(timed.buttonPressed);
        Assert.Same(timed.pressedSprite, timed.GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>
    /// Rotators are placed at y 3, above the player's reach, and carry the "Rotator" tag. A
    /// rotateTime of 0.5 lets each turn finish well inside the frame counts the tests run.
    /// </summary>
    private static Rotate Rotator(Transform parent, float x, int startIndicator)
    {
        GameObject rotator = Level.Make("Rotator", new Vector3(x, 3f), "Rotator", parent);
        Rotate rotate = rotator.AddComponent<Rotate>();
        Level.Set(rotate, "startRotationIndicator", startIndicator, "rotateTime", 0.5f);
        return rotate;
    }

    [Fact]
    public void RotatorPuzzleOpensTheDoorWhenEveryIndicatorIsOneAndStops()
    {
        Scene.PlayerOnGround();
        Door door = Level.Block("Wall", new Vector3(30f, 1.5f), 0.5f, 3f).AddComponent<Door>();
        GameObject puzzle = Level.Make("Rotators", Vector3.zero);
        Rotate first = Rotator(puzzle.transform, 1f, 1);
        Rotate second = Rotator(puzzle.transform, 3f, 2);
        Level.Set(puzzle.AddComponent<HandleRotators>(), "relatedDoor", door, "rotationIntervall", 1f);
        Engine.Run(2);
        // Starting indicators 1 and 2 give a 180 degree step, and the second rotator's start
        // indicator shows as 180 degrees of z rotation.
        Assert.Equal(180f, first.rotateByAngle);
        Assert.Equal(180f, second.transform.eulerAngles.z, 1);

        // Freezing the second rotator holds it at indicator 2 and 180 degrees while the first
        // rotator moves from 1 to 2.
        second.timeStopFloat = 0f;
        Engine.Run(60);
        Assert.Equal(2, first.currentRotationIndicator);
        Assert.Equal(2, second.currentRotationIndicator);
        Assert.Equal(180f, second.transform.eulerAngles.z, 1);
        second.timeStopFloat = 1f;
        // Once the second rotator is unfrozen, every indicator comes back to 1 and the door opens.
        // The final 100 frames show the first rotator no longer turns after that.
        Engine.Run(90);
        Assert.True(door.doorOpen);
        Assert.Equal(1, first.currentRotationIndicator);
        Engine.Run(100);
        Assert.Equal(1, first.currentRotationIndicator);
        Assert.Equal(0f, first.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void ARotateLinkedToAButtonTurnsOnlyWhileItIsPressed()
    {
        CharacterMove player = Scene.PlayerOnGround();
        Rotate rotate = Rotator(null, 5f, 1);
        rotate.rotateByAngle = 90f;
        rotate.rotateCount = 4;
        // Linking the rotator to a button placed at x 20, away from the player, means the first
        // rotateNow request leaves indicator 0 unchanged.
        Engine.Set(Button<PressureButton>(null, new Vector3(20f, 0.15f)), "connectedRotate", rotate);
        Engine.Run(2);
        rotate.rotateNow = true;
        Engine.Run(30);
        Assert.Equal(0, rotate.currentRotationIndicator);

        // With the button held, the same request turns the rotator one 90 degree step, to
        // indicator 1.
        player.transform.position = new Vector3(20f, 0.5f);
        Engine.Run(2);
        rotate.rotateNow = true;
        Engine.Run(30);
        Assert.Equal(1, rotate.currentRotationIndicator);
        Assert.Equal(90f, rotate.transform.eulerAngles.z, 1);
    }
}
