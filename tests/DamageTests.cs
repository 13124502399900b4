/*
 * Checks how death zones, health loss, attacks, spikes, checkpoints and level exits act on
 * GameManager's health and on the player's position. Each test builds a small scene around
 * Scene.PlayerOnGround, adds one trigger or hazard, steps the engine and reads
 * GameManager.Instance. The respawn asserts show the default player starting at (0, 0.5) with 5
 * health.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DamageTests
{
    [Fact]
    public void DeathZoneTakesAllHealthAndRespawnsAtTheStartWithoutCheckpoint()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // The 10 by 2 zone at y -10 contains the player once it is moved to (20, -9). One step
        // takes all health, and with no checkpoint set the player respawns at the start with full
        // health.
        Level.Trigger<DeathZone>("DeathZone", new Vector3(20f, -10f), 10f, 2f);
        player.transform.position = new Vector3(20f, -9f);
        Engine.Run(1);
        Assert.Equal(new Vector3(0f, 0.5f), player.transform.position);
        Assert.Equal(5, GameManager.Instance.currentHealth);
    }

    [Fact]
    public void HealthAtZeroRespawnsAtTheCurrentCheckpointWithFullHealth()
    {
        CharacterMove player = Scene.PlayerOnGround();
        GameObject checkpoint = Level.Make("Checkpoint", new Vector3(7f, 1f));
        GameManager.Instance.SetCheckpoint(checkpoint);
        // LoseHealth(3) on 5 leaves 2 and does not move the player. The second call takes health
        // below zero (2 - 3), so the player respawns at the checkpoint set earlier and health
        // refills to 5.
        GameManager.Instance.LoseHealth(3);
        Assert.Equal(2, GameManager.Instance.currentHealth);
        Assert.Equal(new Vector3(0f, 0.5f), player.transform.position);
        GameManager.Instance.LoseHealth(3);
        Assert.Equal(new Vector3(7f, 1f), player.transform.position);
        Assert.Equal(5, GameManager.Instance.currentHealth);
    }

    /// <summary>
    /// Each tag carries its own damage, read as health left out of 5: FastAttack and Projectile
    /// take 1, and HeavyAttack takes 2.
    /// </summary>
    [Theory]
    [InlineData("FastAttack", 4)]
    [InlineData("HeavyAttack", 3)]
    [InlineData("Projectile", 4)]
    public void CharacterDefenseTakesEachAttacksOwnDamage(string tag, int health)
    {
        Scene.PlayerOnGround();
        Level.Shape<BoxCollider2D>(Level.Make("Attack", new Vector3(0f, 0.5f), tag), 1f, 1f, true);
        Engine.Run(1);
        Assert.Equal(health, GameManager.Instance.currentHealth);
    }

    [Fact]
    public void SpikesKnockThePlayerAwayAndHurtAgainAfterImmunityTime()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // The spikes at x 0.6 overlap the player from the start. One hit takes 1 health and sends
        // the player left.
        SpikeScript spikes = Level.Spikes(new Vector3(0.6f, 0.25f));
        Engine.Run(2);
        Assert.Equal(4, GameManager.Instance.currentHealth);
        Assert.Equal(CharacterMove.Playerstate.knockedBack, player.currentPlayerstate);
        Engine.Run(10);
        Assert.True(player.transform.position.x < -0.5f);

        // Zeroing knockbackVector keeps the player on the spikes, so this half measures immunity
        // alone: no hit in the next 40 steps, then a hit within 15 more.
        spikes.knockbackVector = Vector2.zero;
        player.transform.position = new Vector3(0.6f, 0.5f);
        Engine.Run(40);
        Assert.Equal(4, GameManager.Instance.currentHealth);
        Engine.Run(15);
        Assert.Equal(3, GameManager.Instance.currentHealth);
    }

    [Fact]
    public void CheckpointShowsItsBubbleOnceAndHidesItOnLeaving()
    {
        CharacterMove player = Scene.PlayerOnGround();
        // Walking right crosses the checkpoint at x 3. The bubble text appears two units above the
        // checkpoint, at (3, 3).
        CheckpointTrigger checkpoint = Level.Checkpoint(new Vector3(3f, 1f), "Saved.");
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(25);
        SpeechBubbles bubbles = Object.FindObjectOfType<SpeechBubbles>();
        Assert.Equal(checkpoint.gameObject, GameManager.Instance.currentCheckpoint);
        Assert.True(bubbles.bubbleActive);
        GameObject bubble = GameObject.Find("SpeechBubble");
        Assert.Equal("Saved.", bubble.GetComponent<Text>().text);
        Assert.Equal(new Vector3(3f, 3f), bubble.transform.position);

        // After the player leaves, the bubble object is destroyed. Walking back through the
        // checkpoint neither shows the bubble again nor changes the current checkpoint.
        Engine.Run(25);
        Assert.False(bubbles.bubbleActive);
        Assert.Null(GameObject.Find("SpeechBubble"));
        Input.SetAxis("Horizontal", -1f);
        Engine.Run(25);
        Assert.False(bubbles.bubbleActive);
        Assert.Equal(checkpoint.gameObject, GameManager.Instance.currentCheckpoint);
    }

    [Fact]
    public void ExitLoadsItsSceneAndTheOldLevelIsGone()
    {
        Scene.PlayerOnGround();
        // After the scene with build index 3 loads, neither the player nor the exit object is
        // left.
        Level.Trigger<ChangeLevel>("Exit", new Vector3(2f, 1f), 1f, 2f).sceneToChangeToIndex = 3;
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(30);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.Null(Object.FindObjectOfType<ChangeLevel>());
    }
}
