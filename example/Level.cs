using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the pieces of one level the way a scene file would: objects, components and their
/// serialized fields. The example plays this level; the tests build their scenes from these pieces.
/// </summary>
public static class Level
{
    public static GameObject Make(string name, Vector3 position, string tag = "Untagged", Transform parent = null)
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.SetParent(parent);
        made.transform.position = position;
        return made;
    }

    /// <summary>A box collider of that size, or a circle collider whose radius is the width.</summary>
    public static T Shape<T>(GameObject owner, float width, float height, bool trigger) where T : Collider2D
    {
        T collider = owner.AddComponent<T>();
        collider.isTrigger = trigger;
        if (collider is BoxCollider2D box)
        {
            box.size = new Vector2(width, height);
        }
        else
        {
            (collider as CircleCollider2D).radius = width;
        }
        return collider;
    }

    public static void Set(Object target, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            Engine.Set(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
    }

    /// <summary>The player rig: 0.5 wide and 1 high around its position.</summary>
    public static CharacterMove Player(Vector3 position)
    {
        GameObject player = Make("Player", position, "Player");
        player.AddComponent<Rigidbody2D>();
        Shape<BoxCollider2D>(player, 0.5f, 1f, false);
        CharacterMove move = player.AddComponent<CharacterMove>();
        Set(player.AddComponent<CharacterDefense>(), "heavyAttackDamage", 2, "fastAttackDamage", 1, "projectileAttackDamage", 1);
        Make("PlayerControl", position, "Untagged", player.transform).AddComponent<Puppet2D_GlobalControl>().gameObject.AddComponent<Animator>();
        Make("Scarf", position, "Scarf", player.transform).AddComponent<Cloth>().externalAcceleration = new Vector3(-1, 0, 0);
        Make("Indicator", position, "Untagged", player.transform).AddComponent<SpriteRenderer>().gameObject.AddComponent<IndicatorScript>();
        Make("RunningDust", position, "Untagged", player.transform).AddComponent<ParticleSystem>();
        Transform[] groundPoints = { Make("GroundPoint", position + new Vector3(-0.2f, -0.5f), "Untagged", player.transform).transform, Make("GroundPoint", position + new Vector3(0.2f, -0.5f), "Untagged", player.transform).transform };
        Transform[] wallPointsLeft = { Make("WallPoint", position + new Vector3(-0.3f, 0.2f), "Untagged", player.transform).transform };
        Transform[] wallPointsRight = { Make("WallPoint", position + new Vector3(0.3f, 0.2f), "Untagged", player.transform).transform };
        Set(move, "groundPoints", groundPoints, "wallPointsLeft", wallPointsLeft, "wallPointsRight", wallPointsRight,
            "jumpDust", Make("JumpDust", position, "Untagged", player.transform).AddComponent<ParticleSystem>(),
            "glideDust", Make("GlideDust", position, "Untagged", player.transform).AddComponent<ParticleSystem>(),
            "knockBackImmunityTime", 0.5f, "movementSpeed", 6f, "maximumPositiveYSpeed", 15f, "maximumNegativeYSpeedStandard", 15f,
            "jumpForce", 600f, "wallJumpBufferTime", 0.2f, "wallJumpDelay", 0.3f, "wallJumpForce", 600f, "standardGravityScale", 3f,
            "wallGlideSpeed", 2f, "pointRadius", 0.1f, "dashSpeed", 20f, "dashTime", 0.2f, "dashCooldown", 1, "dashcastUpwards", 0.5f,
            "dashCastsSpeed", 0.1f, "timefieldGravity", 0.5f, "walkSpeed", 0.5f, "glideBuffer", 0.2f, "wallClimbSpeed", new Vector3(0, 700),
            "wallClimbTime", 0.3f, "maxSlope", 1f, "dashAvailable", true, "facingRight", true);
        return move;
    }

    /// <summary>GameManager, AudioManager with a source for every sound, LoadingSceneManager and the GameMenuManager with its speech bubble.</summary>
    public static GameManager Managers(int maximumHealth = 5)
    {
        GameManager gameManager = Make("GameManager", Vector3.zero).AddComponent<GameManager>();
        Set(gameManager, "maximumHealth", maximumHealth, "maximumTimestopEnergy", 3f, "doubleJumpEnabled", true);
        AudioManager audioManager = Make("AudioManager", Vector3.zero).AddComponent<AudioManager>();
        foreach (FieldInfo sound in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
        {
            sound.SetValue(audioManager, Make(sound.Name, Vector3.zero, "Untagged", audioManager.transform).AddComponent<AudioSource>());
        }
        Make("LoadingSceneManager", Vector3.zero).AddComponent<LoadingSceneManager>();
        GameObject menu = Make("GameMenuManager", Vector3.zero, "GameMenuManager");
        GameObject bubble = Make("SpeechBubble", Vector3.zero, "Untagged", menu.transform);
        bubble.AddComponent<Text>();
        bubble.SetActive(false);
        Set(menu.AddComponent<SpeechBubbles>(), "speechBubble", bubble);
        return gameManager;
    }

    public static GameObject MainCamera()
    {
        GameObject camera = Make("MainCamera", new Vector3(0, 0, -10), "MainCamera");
        camera.AddComponent<Camera>();
        Set(camera.AddComponent<CameraFollow>(), "cameraSpeed", 1f, "scaleSpeed", 1f, "camSizeIncreaseWhileMoving", 1f, "camSizeIncreaseWhileInAir", 2f);
        Set(camera.AddComponent<CameraShatter>(), "shatterTime", 0.3f, "longShatterTime", 1f, "shatterStrength", 0.1f);
        return camera;
    }

    /// <summary>The time-freeze weapon: RangedWeapon with its TimeFreezer, the aimer and the target marker.</summary>
    public static TimeFreezer Weapon()
    {
        GameObject weapon = Make("RangedWeapon", Vector3.zero, "RangedWeapon");
        weapon.AddComponent<Rigidbody2D>().gravityScale = 0;
        Shape<CircleCollider2D>(weapon, 0.5f, 0, true).enabled = false;
        TimeFreezer freezer = weapon.AddComponent<TimeFreezer>();
        Set(freezer, "timefieldExpansionTime", 1f, "maxDistanceToPlayer", 12f);
        GameObject aimer = Make("TimeFreezeAimer", Vector3.zero);
        aimer.AddComponent<Rigidbody2D>().gravityScale = 0;
        Shape<CircleCollider2D>(aimer, 1f, 0, true);
        Set(aimer.AddComponent<TimeFreezeAimer>(), "radius", 6f);
        GameObject target = Make("TimeFreezeTarget", Vector3.zero);
        target.AddComponent<SpriteRenderer>().enabled = false;
        target.AddComponent<TimeFreezeTarget>();
        return freezer;
    }

    /// <summary>A solid block from its centre; tag Ground, Wall, Platform or Environment.</summary>
    public static GameObject Block(string tag, Vector3 center, float width, float height)
    {
        GameObject block = Make(tag, center, tag);
        Shape<BoxCollider2D>(block, width, height, false);
        block.AddComponent<SpriteRenderer>();
        return block;
    }

    public static T Trigger<T>(string name, Vector3 center, float width, float height) where T : MonoBehaviour
    {
        GameObject zone = Make(name, center);
        Shape<BoxCollider2D>(zone, width, height, true);
        return zone.AddComponent<T>();
    }

    /// <summary>A checkpoint whose first child marks where its speech bubble shows.</summary>
    public static CheckpointTrigger Checkpoint(Vector3 center, string content)
    {
        CheckpointTrigger checkpoint = Trigger<CheckpointTrigger>("Checkpoint", center, 1f, 2f);
        Make("BubblePosition", center + new Vector3(0, 2f), "Untagged", checkpoint.transform);
        checkpoint.content = content;
        return checkpoint;
    }

    public static SpikeScript Spikes(Vector3 center)
    {
        SpikeScript spikes = Trigger<SpikeScript>("Spikes", center, 1f, 0.5f);
        spikes.spikeDamage = 1;
        spikes.knockbackDuration = 0.3f;
        spikes.knockbackVector = new Vector2(-6f, 5f);
        spikes.immunityTime = 1f;
        return spikes;
    }

    /// <summary>A HandleButtons with one PermamentButton and its Door, a solid block 3 high.</summary>
    public static Door ButtonAndDoor(Vector3 buttonCenter, Vector3 doorCenter)
    {
        GameObject handle = Make("HandleButtons", buttonCenter);
        GameObject button = Make("PermamentButton", buttonCenter, "Untagged", handle.transform);
        Shape<BoxCollider2D>(button, 1f, 0.3f, true);
        button.AddComponent<SpriteRenderer>();
        button.AddComponent<PermamentButton>().pressedSprite = new Sprite(new Rect(0, 0, 100, 30));
        GameObject door = Make("Door", doorCenter, "Wall", handle.transform);
        Shape<BoxCollider2D>(door, 0.5f, 3f, false);
        door.AddComponent<SpriteRenderer>();
        handle.AddComponent<HandleButtons>();
        return door.AddComponent<Door>();
    }

    /// <summary>A platform looping between two waypoints; Findwaypoints sits on their shared parent.</summary>
    public static MovingPlatform MovingPlatform(Vector3 from, Vector3 to)
    {
        GameObject route = Make("PlatformRoute", from);
        Make("WaypointA", from, "Waypoint", route.transform);
        Make("WaypointB", to, "Waypoint", route.transform);
        GameObject platform = Make("Platform", from, "Platform", route.transform);
        Shape<BoxCollider2D>(platform, 2f, 0.5f, false);
        MovingPlatform moving = platform.AddComponent<MovingPlatform>();
        Set(moving, "platformMoveSpeed", 2f, "distanceForSound", 10f, "timeFreezerRadiusForInspector", 2f);
        route.AddComponent<Findwaypoints>();
        return moving;
    }

    /// <summary>The example's level: walk right through a checkpoint, spikes, a button-locked door and a second checkpoint to the exit.</summary>
    public static void Build()
    {
        Managers();
        MainCamera();
        Player(new Vector3(0, 0.5f));
        Weapon();
        Block("Ground", new Vector3(13f, -0.5f), 40f, 1f);
        Block("Wall", new Vector3(-5f, 2f), 1f, 6f);
        Checkpoint(new Vector3(4f, 1f), "A checkpoint: you will come back here.");
        Spikes(new Vector3(8f, 0.25f));
        ButtonAndDoor(new Vector3(12f, 0.15f), new Vector3(14f, 1.5f));
        Checkpoint(new Vector3(17f, 1f), "The door is behind you.");
        MovingPlatform(new Vector3(20f, 3f), new Vector3(24f, 3f));
        Trigger<DeathZone>("DeathZone", new Vector3(13f, -10f), 60f, 2f);
        Trigger<ChangeLevel>("Exit", new Vector3(28f, 1f), 1f, 2f).sceneToChangeToIndex = 1;
    }
}
