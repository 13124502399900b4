/*
 * Tests moving and breaking platforms, the breaking wall, the smashing boulder and camera shake.
 * Scenes are put together with Level helpers, stepped with Engine.Run, and checked through
 * transforms, the enabled flags of colliders and renderers, and AudioManager sources. Setting
 * timeStopFloat to 0 is how these tests check that a frozen platform neither moves nor breaks.
 */
using UnityEngine;
using Xunit;

public class LevelPartTests
{
    [Fact]
    public void MovingPlatformLoopsOverItsWaypointsAndCarriesThePlayer()
    {
        CharacterMove player = Scene.PlayerOnGround(-10f);
        MovingPlatform platform = Level.MovingPlatform(new Vector3(0f, 3f), new Vector3(4f, 3f));
        // The player is placed on the platform, which travels between x 0 and x 4. After 51 steps
        // it is halfway and has carried the grounded player along. It then reaches 4 and comes
        // back to 0 with the player, closing the loop over its waypoints.
        player.transform.position = new Vector3(0f, 3.75f);
        Engine.Run(51);
        Assert.Equal(2f, platform.transform.position.x, 1);
        Assert.Equal(player.gameObject.GetComponent<CharacterMove>().currentGround, platform.gameObject);
        Assert.Equal(2f, player.transform.position.x, 1);
        Engine.Run(50);
        Assert.Equal(4f, platform.transform.position.x, 0);
        Engine.Run(100);
        Assert.Equal(0f, platform.transform.position.x, 0);
        Assert.Equal(0f, player.transform.position.x, 0);

        // With timeStopFloat at 0 the platform keeps its exact position.
        platform.timeStopFloat = 0f;
        Vector3 frozenAt = platform.transform.position;
        Engine.Run(20);
        Assert.Equal(frozenAt, platform.transform.position);
    }

    [Fact]
    public void NearestPlatformSetsTheSoundVolumeByDistance()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // Both platforms stand still because their start and end points are equal. The volume is 1
        // - distance / 10 for the nearest one: from (0, 0.5) to (0, 3) is 2.5, which gives 0.75.
        // After the player moves to x 7, the platform at x 8 is the nearest.
        MovingPlatform near = Level.MovingPlatform(new Vector3(0f, 3f), new Vector3(0f, 3f));
        Level.MovingPlatform(new Vector3(8f, 3f), new Vector3(8f, 3f));
        Engine.Run(2);
        Assert.Equal(1f - 2.5f / 10f, Singleton<AudioManager>.Instance.movingPlatform.volume, 2);
        player.transform.position = new Vector3(7f, 0.5f);
        Engine.Run(2);
        Assert.Equal(1f - Vector3.Distance(player.transform.position, new Vector3(8f, 3f)) / 10f, Singleton<AudioManager>.Instance.movingPlatform.volume, 2);
    }

    /// <summary>
    /// Builds its own scene with the ground far below at y -10.5 and the player at (0, 0.5), so the
    /// breakable block placed next is the only support nearby. vanishTime 0.5 and rechargeTime 1
    /// are set by name.
    /// </summary>
    private static T Breakable<T>(Vector3 center, float width, float height, out CharacterMove player) where T : MonoBehaviour
    {
        Engine.Clear();
        Level.Managers();
        Level.Block("Ground", new Vector3(0f, -10.5f), 40f, 1f);
        player = Level.Player(new Vector3(0f, 0.5f));
        GameObject breakable = Level.Block("Ground", center, width, height);
        T script = breakable.AddComponent<T>();
        Level.Set(script, "vanishTime", 0.5f, "rechargeTime", 1f);
        return script;
    }

    [Fact]
    public void BreakingPlatformBreaksUnderTheGroundedPlayerAndComesBack()
    {
        // The block's top is at y 0, under the player. It is still solid after 20 steps and gone
        // by 30, with its sprite hidden and the breaking sound on. The player falls below -1, and
        // the block returns within 40 more steps.
        BreakingPlatformScript platform = Breakable<BreakingPlatformScript>(new Vector3(0f, -0.5f), 4f, 1f, out CharacterMove player);
        Engine.Run(20);
        Assert.True(platform.GetComponent<BoxCollider2D>().enabled);
        Engine.Run(10);
        Assert.False(platform.GetComponent<BoxCollider2D>().enabled);
        Assert.False(platform.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Singleton<AudioManager>.Instance.breakingPlatform.isPlaying);
        Engine.Run(20);
        Assert.True(player.transform.position.y < -1f);
        Engine.Run(40);
        Assert.True(platform.GetComponent<BoxCollider2D>().enabled);
        Assert.True(platform.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void FrozenBreakingPlatformDoesNotBreak()
    {
        BreakingPlatformScript platform = Breakable<BreakingPlatformScript>(new Vector3(0f, -0.5f), 4f, 1f, out CharacterMove player);
        // Frozen from the start, the platform stays solid for 60 steps and the player stays at y
        // 0.5.
        platform.timeStopFloat = 0f;
        Engine.Run(60);
        Assert.True(platform.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0.5f, player.transform.position.y, 1);
    }

    [Fact]
    public void BreakingWallBreaksOnAnyContactWithItsColliderChild()
    {
        BreakingWall wall = Breakable<BreakingWall>(new Vector3(2f, 1.5f), 1f, 3f, out CharacterMove player);
        // The collider child is a solid box, so walking into it is contact without any trigger.
        // After five steps of walking right from x 1.2, both the wall's own collider and the
        // child's collider end up disabled.
        Level.Shape<BoxCollider2D>(Level.Make("collider", wall.transform.position, "Untagged", wall.transform), 1f, 3f, false);
        player.transform.position = new Vector3(1.2f, 1.5f);
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(5);
        Input.SetAxis("Horizontal", 0f);
        Engine.Run(25);
        Assert.False(wall.GetComponent<BoxCollider2D>().enabled);
        Assert.False(wall.transform.Find("collider").GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void BoulderSmashesToItsTargetShakesTheCameraHurtsAndReturns()
    {
        // The player at x 4.6 is inside the 2 by 2 zone around (5, 1), so the target script
        // triggers the boulder within two steps.
        CharacterMove player = Scene.PlayerOnGround(4.6f);
        GameObject camera = Level.MainCamera();
        GameObject rig = Level.Make("BoulderRig", new Vector3(5f, 6f));
        GameObject boulderObject = Level.Make("Boulder", new Vector3(5f, 6f), "Untagged", rig.transform);
        Level.Shape<BoxCollider2D>(boulderObject, 1f, 1f, true);
        SmashingBoulder boulder = boulderObject.AddComponent<SmashingBoulder>();
        boulder.boulderSmashMoveSpeed = 5f;
        boulder.boulderBackMoveSpeed = 2f;
        boulder.boulderDamage = 2;
        boulder.knockbackDuration = 0.3f;
        boulder.knockbackVector = new Vector2(-6f, 4f);
        boulder.immunityTime = 1f;
        Level.Make("target", new Vector3(5f, 1f), "Untagged", rig.transform);
        Level.Shape<BoxCollider2D>(Level.Make("Zone", new Vector3(5f, 1f), "Untagged", rig.transform), 2f, 2f, true).gameObject.AddComponent<SmashingBoulderTargetScript>();
        Engine.Run(2);
        Assert.True(boulder.triggered);
        // The loop steps until overriding turns on, at which point the smash sound is playing.
        while (!boulder.overriding)
        {
            Engine.Run(1);
        }
        AudioSource smash = Singleton<AudioManager>.Instance.smashingBoulder;
        Assert.True(smash.isPlaying);
        // Stopping the sound and finding it still off 10 steps later shows the smash did not start
        // it again.
        smash.Stop();
        Engine.Run(10);
        Assert.False(smash.isPlaying);
        // The hit takes 2 (5 to 3) and knocks the player left past x 4.3. The camera's shatterNow
        // flag has already been taken back.
        Assert.Equal(3, GameManager.Instance.currentHealth);
        Assert.True(player.transform.position.x < 4.3f);
        Assert.True(boulder.overriding);
        Assert.False(camera.GetComponent<CameraShatter>().shatterNow);
        Engine.Run(150);
        Assert.False(boulder.overriding);
        // Once it stops overriding, the whole rig is back at y 6.
        Assert.Equal(6f, rig.transform.position.y, 0);
    }

    [Fact]
    public void CameraShatterTakesTheFlagBackAndShakesForItsTime()
    {
        Scene.PlayerOnGround();
        GameObject camera = Level.Make("MainCamera", new Vector3(0f, 0f, -10f), "MainCamera");
        CameraShatter shatter = camera.AddComponent<CameraShatter>();
        Level.Set(shatter, "shatterTime", 0.2f, "longShatterTime", 1f, "shatterStrength", 0.5f);
        Engine.Run(2);
        // The script clears longShatterNow after picking it up. Offsets summed over 40 steps pass
        // 5 units, so the camera shakes around its rest point. Once the shake ends, the camera is
        // back exactly at (0, 0, -10).
        shatter.longShatterNow = true;
        float moved = 0f;
        for (int frame = 0; frame < 40; frame++)
        {
            Engine.Run(1);
            moved += (camera.transform.position - new Vector3(0f, 0f, -10f)).magnitude;
        }
        Assert.False(shatter.longShatterNow);
        Assert.True(moved > 5f);
        Engine.Run(20);
        Assert.Equal(new Vector3(0f, 0f, -10f), camera.transform.position);
    }
}
