/*
 * Builds a boss arena and a few effect objects from plain game objects, steps the scene with
 * Engine.Run, and checks what the game scripts leave behind in health, animator parameters, audio
 * flags and transforms. Every boss test starts from BossScene, which assembles the whole fight
 * once: a player, a camera, twelve child lasers, a big laser, two boss buttons and a floor button.
 * Each test then drives the fight by moving the player, setting flags or pressing buttons
 * directly. The private bossPhase field of Bossfight is read through reflection. EffectTests cover
 * spinning, the stun bar's colour cycle and animation-event hooks, each on its own.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class BossTests
{
    /// <summary>
    /// Gives the laser an animator, a 0.5 by 6 trigger box that starts disabled, and damage 2,
    /// which is set by field name. Because the collider starts off, a laser hurts nobody until
    /// something calls EnableCollider, as the immune-window test does.
    /// </summary>
    private static Laser MakeLaser(string name, Vector3 position, Transform parent)
    {
        GameObject laser = Level.Make(name, position, "Untagged", parent);
        laser.AddComponent<Animator>();
        Level.Shape<BoxCollider2D>(laser, 0.5f, 6f, true).enabled = false;
        Engine.Set(laser.AddComponent<Laser>(), "damage", 2);
        return laser.GetComponent<Laser>();
    }

    /// <summary>
    /// The player starts at x 0 with 20 health, so one laser hit of 2 reads as 18. The twelve
    /// lasers become children of VerticalBeams at x 0 to 11. The first test checks that
    /// Bossfight.verticalLasers holds exactly those children once this method returns.
    /// </summary>
    private static Bossfight BossScene(out Laser[] lasers, out PermamentButton[] buttons)
    {
        Scene.PlayerOnGround(0f, 20);
        Level.MainCamera();
        Level.Make("CameraBossfightPosition", new Vector3(10f, 5f));
        GameObject beams = Level.Make("VerticalBeams", Vector3.zero);
        for (int i = 0; i < 12; i++)
        {
            MakeLaser("Laser", new Vector3(i, 3f), beams.transform);
        }
        beams.AddComponent<GatherLasers>();
        GameObject boss = Level.Make("Boss", new Vector3(10f, 1f));
        Level.Shape<BoxCollider2D>(boss, 2f, 2f, true);
        buttons = new PermamentButton[2];
        GameObject[] buttonObjects = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // The two boss buttons sit under the boss at x 14 and 16. They are passed to Bossfight
            // as buttonGOs, and the tests keep their PermamentButton components to press them.
            buttonObjects[i] = Level.Make("BossButton", new Vector3(14f + 2f * i, 0.15f), "Untagged", boss.transform);
            Level.Shape<BoxCollider2D>(buttonObjects[i], 1f, 0.3f, true);
            buttonObjects[i].AddComponent<SpriteRenderer>();
            buttons[i] = buttonObjects[i].AddComponent<PermamentButton>();
        }
        Bossfight bossfight = boss.AddComponent<Bossfight>();
        // All times are in seconds. The fight waits one second before starting and one second
        // between attacks. The laser interval is 0.2 in phase 1 and 0.1 in phase 2, and the
        // buttons stay open for three seconds. The big laser has no parent, and GameObject.Find
        // later reaches it by name.
        Level.Set(bossfight, "startWaitTime", 1f, "timeBetweenAttacks", 1f, "laserIntervallPhase1", 0.2f, "laserIntervallPhase2", 0.1f,
            "timeToPressButtons", 3f, "buttonGOs", buttonObjects, "bigLaser", MakeLaser("BigLaser", new Vector3(10f, 3f), null));
        // The floor button sits at x 2, where the walking player in the first test steps on it.
        Level.Trigger<PermamentButtonForBossfight>("BossfightButton", new Vector3(2f, 0.15f), 1f, 0.3f);
        Engine.Run(2);
        lasers = beams.GetComponentsInChildren<Laser>();
        return bossfight;
    }

    [Fact]
    public void SteppingOnTheButtonStartsTheFightAndTheLaserPatterns()
    {
        Bossfight bossfight = BossScene(out Laser[] lasers, out PermamentButton[] buttons);
        // Assert.Equal on arrays checks both contents and order against the children under
        // VerticalBeams.
        Assert.Equal(lasers, bossfight.verticalLasers);
        // Walking right reaches the floor button at x 2. After the fight starts, input is disabled
        // and the stored stick value is zeroed, even though the axis is still held at 1.
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(20);
        Assert.True(bossfight.startBossfight);
        Assert.True(Object.FindObjectOfType<CameraFollow>().bossFightMode);
        Assert.False(GameManager.Instance.inputEnabled);
        Assert.Equal(0f, GameManager.Instance.horizontalControlStickInputLeft);
        // Input returns within 50 further steps. After 160 more steps, at least one vertical laser
        // has its Laser bool set.
        Engine.Run(50);
        Assert.True(GameManager.Instance.inputEnabled);
        Engine.Run(160);
        Assert.Contains(lasers, laser => laser.GetComponent<Animator>().GetBool("Laser"));
    }

    [Fact]
    public void LaserHitsOncePerImmuneWindowAndNeverAnInvulnerablePlayer()
    {
        BossScene(out Laser[] lasers, out PermamentButton[] buttons);
        CharacterMove player = Object.FindObjectOfType<CharacterMove>();
        Laser laser = lasers[0];
        // The first enable hits for 2, taking health from 20 to 18. Enabling again within ten
        // steps does no further damage. After the collider is turned off and the player is marked
        // invulnerable, a new contact also does nothing.
        laser.EnableCollider();
        Engine.Run(1);
        Assert.Equal(18, GameManager.Instance.currentHealth);
        laser.EnableCollider();
        Engine.Run(10);
        Assert.Equal(18, GameManager.Instance.currentHealth);
        laser.DisableCollider();
        Engine.Run(20);
        player.invulnerable = true;
        laser.EnableCollider();
        Engine.Run(2);
        Assert.Equal(18, GameManager.Instance.currentHealth);
        // Shatter on a laser sets the camera's long shake flag directly.
        laser.Shatter();
        Assert.True(Object.FindObjectOfType<CameraShatter>().longShatterNow);
    }

    [Fact]
    public void ButtonsPressedInTheWindowHurtTheBossUntilItIsGone()
    {
        Bossfight bossfight = BossScene(out Laser[] lasers, out PermamentButton[] buttons);
        CharacterMove player = Object.FindObjectOfType<CharacterMove>();
        // bossPhase is private, so it is read through reflection. GetValue returns the int boxed,
        // and Assert.Equal compares it with a boxed 1.
        FieldInfo phase = typeof(Bossfight).GetField("bossPhase", BindingFlags.NonPublic | BindingFlags.Instance);
        // Setting startBossfight directly skips the floor button. After 205 steps the opening
        // attacks have run and the boss is still in phase 1.
        bossfight.startBossfight = true;
        Engine.Run(205);
        Assert.Equal(1, phase.GetValue(bossfight));
        // The boss needs three hits. In each round the player stands under the boss at x 10, and
        // the asserts then see the buttons enabled and the big laser on. Both buttons are pressed,
        // the player steps away to x 5, and the collectible sound confirms the hit. The 510 steps
        // let the next attack cycle come round before the next round.
        for (int hit = 0; hit < 3; hit++)
        {
            player.transform.position = new Vector3(10f, 0.5f);
            Engine.Run(2);
            Assert.True(buttons[0].GetComponent<BoxCollider2D>().enabled);
            Assert.True(GameObject.Find("BigLaser").GetComponent<Animator>().GetBool("Laser"));
            foreach (PermamentButton button in buttons)
            {
                button.buttonPressed = true;
            }
            player.transform.position = new Vector3(5f, 0.5f);
            Engine.Run(2);
            Assert.True(Singleton<AudioManager>.Instance.collectible.isPlaying);
            Engine.Run(510);
        }
        Assert.False(bossfight.gameObject.activeSelf);
    }

    [Fact]
    public void FirstHitBringsPhaseTwoAfterTheCurrentAttack()
    {
        Bossfight bossfight = BossScene(out Laser[] lasers, out PermamentButton[] buttons);
        FieldInfo phase = typeof(Bossfight).GetField("bossPhase", BindingFlags.NonPublic | BindingFlags.Instance);
        bossfight.startBossfight = true;
        Engine.Run(205);
        Object.FindObjectOfType<CharacterMove>().transform.position = new Vector3(10f, 0.5f);
        Engine.Run(2);
        // One pressed button is not enough, and the phase stays at 1 for 50 steps. Pressing the
        // second button completes the hit, and phase 2 shows within the following 400 steps.
        buttons[0].buttonPressed = true;
        Engine.Run(50);
        Assert.Equal(1, phase.GetValue(bossfight));
        buttons[1].buttonPressed = true;
        Engine.Run(400);
        Assert.Equal(2, phase.GetValue(bossfight));
    }
}

public class EffectTests
{
    [Fact]
    public void OwnRotationSpinsAndReversesEveryThreeSeconds()
    {
        // The scene is cleared first because these objects need no player.
        Engine.Clear();
        OwnRotation rotation = Level.Make("Spinner", Vector3.zero).AddComponent<OwnRotation>();
        // The first check implies 50 steps to the second at 30 degrees per second. On that basis,
        // the 200 steps in total are four seconds: three forward to 90 degrees and one back to 60,
        // which is the 58 to 62 window.
        Engine.Set(rotation, "rotationSpeedMaximum", 30f);
        Engine.Run(50);
        Assert.InRange(rotation.transform.eulerAngles.z, 29f, 31f);
        Engine.Run(150);
        Assert.InRange(rotation.transform.eulerAngles.z, 58f, 62f);
    }

    [Fact]
    public void StunBarShrinksThenTurnsGreyThenGetsItsColourBack()
    {
        Engine.Clear();
        GameObject bar = Level.Make("StunBar", Vector3.zero);
        bar.AddComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f);
        ScaleStuntimeShowcase showcase = bar.AddComponent<ScaleStuntimeShowcase>();
        Engine.Run(1);
        // The coroutine handle is stored in scaleCoroutine. The final Null check shows that the
        // script clears it again once the colour is back.
        showcase.scaleCoroutine = showcase.StartCoroutine(showcase.ScaleCoroutine(1f));
        Engine.Run(25);
        Assert.Equal(0.25f, bar.transform.localScale.x, 2);
        Engine.Run(30);
        // Red drops from 1 to 0.5 while the bar is greyed, then returns to 1.
        Assert.Equal(0.5f, bar.GetComponent<SpriteRenderer>().color.r);
        Engine.Run(150);
        Assert.Equal(1f, bar.GetComponent<SpriteRenderer>().color.r);
        Assert.Null(showcase.scaleCoroutine);
    }

    [Fact]
    public void AnimationEventsShakeTheCameraAndPlayAStep()
    {
        Scene.PlayerOnGround();
        Level.MainCamera();
        ShatterInAnim shatter = Level.Make("Animated", Vector3.zero).AddComponent<ShatterInAnim>();
        AlertWalk walk = shatter.gameObject.AddComponent<AlertWalk>();
        Engine.Run(1);
        shatter.Shatter();
        Assert.True(Object.FindObjectOfType<CameraShatter>().shatterNow);
        AudioManager audio = Singleton<AudioManager>.Instance;
        // AudioSource.Play only sets isPlaying, and only Stop clears it. A source therefore stays
        // marked as playing once started, and the asserts show which sources twenty StepSound
        // calls ever used: the first three, never the other four.
        for (int step = 0; step < 20; step++)
        {
            walk.StepSound();
        }
        Assert.True(audio.step1.isPlaying && audio.step2.isPlaying && audio.step3.isPlaying);
        Assert.False(audio.step4.isPlaying || audio.step5.isPlaying || audio.step6.isPlaying || audio.step7.isPlaying);
    }
}
