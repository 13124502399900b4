/*
 * Exercises CharacterMove: running, walking and the dead zone, jumps and the double jump, the
 * rising-speed cap, the dash and its cooldown, wall gliding and wall jumps, knockback, slopes, the
 * following camera and the aim indicator. Axes are fed through Input.SetAxis and buttons through
 * Scene.Press. Results are read from the rigidbody's velocity, the transform and the player's
 * public state fields.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void StickRunsThePlayerAndJumpLandsBackOnTheGround()
    {
        // At full stick the run speed is 6, and 50 steps land the player between 5.5 and 6.1,
        // roughly one second of running.
        CharacterMove player = Scene.PlayerOnGround();
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(50);
        Assert.InRange(player.transform.position.x, 5.5f, 6.1f);
        Assert.Equal(6f, player.Body().velocity.x, 3);

        // After the jump the player is above 1.5 and not grounded. Within 60 steps it lands again
        // at y 0.5.
        Input.SetAxis("Horizontal", 0f);
        Scene.Press("Jump", 10);
        Assert.False(player.grounded);
        Assert.True(player.transform.position.y > 1.5f);
        Engine.Run(60);
        Assert.True(player.grounded);
        Assert.Equal(0.5f, player.transform.position.y, 1);
    }

    /// <summary>
    /// A stick below 0.8 in magnitude walks at 3, and 0.8 or more runs at 6. The stick's sign sets
    /// the direction, and 0.04 falls in the dead zone, where the player stands.
    /// </summary>
    [Theory]
    [InlineData(0.79f, 3f)]
    [InlineData(-0.5f, -3f)]
    [InlineData(-0.8f, -6f)]
    [InlineData(0.04f, 0f)]
    public void StickBelowPointEightWalksAndTheDeadZoneStands(float stick, float speed)
    {
        CharacterMove player = Scene.PlayerOnGround();
        Input.SetAxis("Horizontal", stick);
        Engine.Run(5);
        Assert.Equal(speed, player.Body().velocity.x, 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AirJumpOnlyWithDoubleJumpEnabled(bool doubleJumpEnabled)
    {
        CharacterMove player = Scene.PlayerOnGround();
        GameManager.Instance.doubleJumpEnabled = doubleJumpEnabled;
        // After 20 steps of holding jump the player is airborne. Only with doubleJumpEnabled does
        // a second press add more than 5 to the vertical velocity and start the doubleJump sound.
        Scene.Press("Jump", 20);
        float fallingSpeed = player.Body().velocity.y;
        Scene.Press("Jump", 2);
        Assert.Equal(doubleJumpEnabled, player.Body().velocity.y > fallingSpeed + 5f);
        Assert.Equal(doubleJumpEnabled, Singleton<AudioManager>.Instance.doubleJump.isPlaying);
    }

    [Fact]
    public void RisingSpeedIsCappedAtMaximumPositiveYSpeed()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // With the cap at 5, the upward velocity three steps into a jump is between 4 and 5.
        Engine.Set(player, "maximumPositiveYSpeed", 5f);
        Scene.Press("Jump", 3);
        Assert.InRange(player.Body().velocity.y, 4f, 5f);
    }

    [Fact]
    public void DashMovesThePlayerAndWaitsForItsCooldown()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // The dash ends within 20 steps having covered more than 2 units. Pressing again straight
        // away does nothing until dashAvailable returns within 30 more steps.
        Scene.Press("Dash", 3);
        Assert.Equal(CharacterMove.Playerstate.dashing, player.currentPlayerstate);
        Assert.False(player.dashAvailable);
        Engine.Run(20);
        Assert.Equal(CharacterMove.Playerstate.normalMovement, player.currentPlayerstate);
        Assert.True(player.transform.position.x > 2f);

        Scene.Press("Dash", 3);
        Assert.Equal(CharacterMove.Playerstate.normalMovement, player.currentPlayerstate);
        Engine.Run(30);
        Assert.True(player.dashAvailable);
        Scene.Press("Dash", 3);
        Assert.Equal(CharacterMove.Playerstate.dashing, player.currentPlayerstate);
    }

    [Fact]
    public void AWallStopsTheDash()
    {
        CharacterMove player = Scene.PlayerOnGround();
        GameObject wall = Level.Block("Wall", new Vector3(2f, 2f), 1f, 4f);
        // The wall has a solid box and a wider trigger. The dash ends against the wall with the
        // player between x 1 and 1.3 and no horizontal velocity.
        Level.Shape<BoxCollider2D>(wall, 1.2f, 4f, true);
        Scene.Press("Dash", 30);
        Assert.Equal(CharacterMove.Playerstate.normalMovement, player.currentPlayerstate);
        Assert.InRange(player.transform.position.x, 1f, 1.3f);
        Assert.Equal(0f, player.Body().velocity.x);
    }

    [Fact]
    public void PlayerGlidesDownAWallJumpsOffItAndClimbsIt()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // Jumping while holding toward the wall at x 1 leaves the player gliding down at between 1
        // and 2.1 units per second.
        Level.Block("Wall", new Vector3(1f, 4f), 1f, 8f);
        Input.SetAxis("Horizontal", 1f);
        Scene.Press("Jump", 40);
        Assert.True(player.gliding);
        Assert.InRange(player.Body().velocity.y, -2.1f, -1f);

        // Jumping while holding away from the wall pushes the player off to the left and up.
        // Holding back into the wall glides again, and a jump from there climbs.
        Input.SetAxis("Horizontal", -1f);
        Scene.Press("Jump", 5);
        Assert.False(player.gliding);
        Assert.True(player.Body().velocity.x < -5f);
        Assert.True(player.Body().velocity.y > 5f);

        Input.SetAxis("Horizontal", 1f);
        Engine.Run(40);
        Assert.True(player.gliding);
        Scene.Press("Jump", 2);
        Assert.False(player.gliding);
        Assert.True(player.Body().velocity.y > 5f);
    }

    [Fact]
    public void KnockbackPushesThePlayerAndGivesControlBack()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // The knockback is set directly. The player moves by (-6, 5) for 0.3 seconds even with the
        // stick held right, then returns to normal movement and runs past 5.
        player.currentPlayerstate = CharacterMove.Playerstate.knockedBack;
        player.setKnockBackTime = 0.3f;
        player.setKnockBackVector = new Vector2(-6f, 5f);
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(10);
        Assert.True(player.transform.position.x < -0.5f);
        Engine.Run(10);
        Assert.Equal(CharacterMove.Playerstate.normalMovement, player.currentPlayerstate);
        Engine.Run(40);
        Assert.True(player.Body().velocity.x > 5f);
    }

    [Theory]
    [InlineData(60f, true)]
    [InlineData(30f, false)]
    public void ASlopeSteeperThanMaxSlopeStopsThePlayer(float angle, bool stopped)
    {
        CharacterMove player = Scene.PlayerOnGround();
        // The ramp sits on layer 9, the layer that slopeLayerMask (1 << 9) selects. At 60 degrees
        // the player cannot get past x 3, while at 30 degrees it can.
        player.slopeLayerMask = 1 << 9;
        GameObject ramp = Level.Make("Ramp", new Vector3(3f, 0f));
        ramp.layer = 9;
        Level.Shape<BoxCollider2D>(ramp, 4f, 0.2f, true);
        ramp.transform.eulerAngles = new Vector3(0f, 0f, angle);
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(100);
        Assert.Equal(stopped, player.transform.position.x < 3f);
    }

    [Fact]
    public void CameraFollowsZoomsOutWhileRunningAndMovesToTheBossfightPosition()
    {
        CharacterMove player = Scene.PlayerOnGround();
        GameObject camera = Level.MainCamera();
        Level.Make("CameraBossfightPosition", new Vector3(10f, 5f));
        // While running, the camera trails up to 1.5 behind the player, stays 1.5 above it and
        // zooms out past 5.5. Standing still brings it back to size 5, and a jump zooms out again.
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(100);
        Assert.InRange(camera.transform.position.x, player.transform.position.x - 1.5f, player.transform.position.x);
        Assert.Equal(player.transform.position.y + 1.5f, camera.transform.position.y, 1);
        Assert.True(camera.GetComponent<Camera>().orthographicSize > 5.5f);

        Input.SetAxis("Horizontal", 0f);
        Engine.Run(100);
        Assert.Equal(5f, camera.GetComponent<Camera>().orthographicSize, 1);
        Scene.Press("Jump", 30);
        Assert.True(camera.GetComponent<Camera>().orthographicSize > 5.4f);

        // In bossFightMode the camera settles on CameraBossfightPosition (10, 5) at size 6.
        camera.GetComponent<CameraFollow>().bossFightMode = true;
        Engine.Run(300);
        Assert.Equal(new Vector3(10f, 5f), camera.transform.position);
        Assert.Equal(6f, camera.GetComponent<Camera>().orthographicSize);
    }

    /// <summary>
    /// With movementSpeed 0 the player stays put. Stick up places the indicator 0.667 above the
    /// player at an angle of 0. With no stick, the indicator sits 0.667 toward the side the player
    /// faces, which is right here, at 270 degrees.
    /// </summary>
    [Theory]
    [InlineData(0f, 1f, 0f, 0.667f, 0f)]
    [InlineData(0f, 0f, 0.667f, 0f, 270f)]
    public void IndicatorSitsAlongTheStickOrTheFacingSide(float horizontal, float vertical, float x, float y, float angle)
    {
        CharacterMove player = Scene.PlayerOnGround();
        Engine.Set(player, "movementSpeed", 0f);
        Input.SetAxis("Horizontal", horizontal);
        Input.SetAxis("Vertical", vertical);
        Engine.Run(3);
        Transform indicator = GameObject.Find("Indicator").transform;
        Assert.True((player.transform.position + new Vector3(x, y) - indicator.position).magnitude < 0.01f);
        Assert.Equal(angle, indicator.eulerAngles.z, 1);
    }
}
