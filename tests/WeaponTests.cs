/*
 * Tests the time-freezing weapon: which nearby freezable object gets highlighted, sending the
 * weapon to freeze it while energy lasts, and its effect on a gravity field. WeaponScene builds
 * the player scene plus the weapon. Freezable adds a 1 by 1 Environment block with a Rotate
 * component and a freeze radius of 2. Input then comes through Scene.Press or Input.SetAxis,
 * followed by running frames.
 */
using UnityEngine;
using Xunit;

public class WeaponTests
{
    private static TimeFreezer WeaponScene(out CharacterMove player)
    {
        player = Scene.PlayerOnGround();
        TimeFreezer weapon = Level.Weapon();
        Engine.Run(2);
        return weapon;
    }

    private static Rotate Freezable(Vector3 position)
    {
        GameObject freezable = Level.Block("Environment", position, 1f, 1f);
        Rotate rotate = freezable.AddComponent<Rotate>();
        rotate.timeFreezerRadius = 2f;
        return rotate;
    }

    [Fact]
    public void WeaponFreezesTheHighlightedObjectWhileEnergyLastsThenReturns()
    {
        TimeFreezer weapon = WeaponScene(out CharacterMove player);
        // A target at (3, 2) is the only candidate, so the highlight marker picks it without any
        // switching.
        Rotate target = Freezable(new Vector3(3f, 2f));
        Engine.Run(2);
        Assert.Equal(target.gameObject, GameObject.Find("TimeFreezeTarget").GetComponent<TimeFreezeTarget>().highlightedObject);

        // Holding the mode for 40 frames sends the weapon to the target. It freezes the target,
        // takes its position, grows past 1.5 in scale and drains energy.
        Scene.Press("FollowPlayerMode", 40);
        Assert.Equal(target.gameObject, weapon.followingObject);
        Assert.Equal(0f, target.timeStopFloat);
        Assert.Equal(target.transform.position, weapon.transform.position);
        Assert.True(weapon.transform.localScale.x > 1.5f);
        float energy = GameManager.Instance.currentTimestopEnergy;
        Engine.Run(10);
        Assert.True(GameManager.Instance.currentTimestopEnergy < energy);

        // After 250 more frames the energy has run out. The target is unfrozen, the weapon returns
        // to the player at unit scale, and energy starts to refill.
        Engine.Run(250);
        Assert.Equal(1f, target.timeStopFloat);
        Assert.Equal(player.gameObject, weapon.followingObject);
        Assert.Equal(Vector3.one, weapon.transform.localScale);
        energy = GameManager.Instance.currentTimestopEnergy;
        Engine.Run(10);
        Assert.True(GameManager.Instance.currentTimestopEnergy > energy);
    }

    [Fact]
    public void SwitchHighlightCyclesTheCandidatesInRange()
    {
        WeaponScene(out CharacterMove player);
        TimeFreezeTarget marker = GameObject.Find("TimeFreezeTarget").GetComponent<TimeFreezeTarget>();
        Rotate first = Freezable(new Vector3(2f, 2f));
        Rotate second = Freezable(new Vector3(-3f, 2f));
        // This block at x 20 lies out of range, so only the two nearer blocks become candidates.
        Freezable(new Vector3(20f, 2f));
        Engine.Run(2);
        Assert.Equal(2, GameObject.Find("TimeFreezeAimer").GetComponent<TimeFreezeAimer>().unsortedObjects.Count);
        Assert.Equal(first.gameObject, marker.highlightedObject);
        Assert.True(marker.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(first.transform.position, marker.transform.position);
        // SwitchHighlight moves the highlight to the other candidate and then back, wrapping
        // around the two in range.
        Scene.Press("SwitchHighlight");
        Assert.Equal(second.gameObject, marker.highlightedObject);
        Scene.Press("SwitchHighlight");
        Assert.Equal(first.gameObject, marker.highlightedObject);
    }

    [Fact]
    public void SendingTheWeaponNeedsMoreThanOneEnergy()
    {
        TimeFreezer weapon = WeaponScene(out CharacterMove player);
        Freezable(new Vector3(3f, 2f));
        Engine.Run(2);
        // At 0.9 energy the press has no effect: the weapon keeps following the player.
        GameManager.Instance.currentTimestopEnergy = 0.9f;
        Scene.Press("FollowPlayerMode", 2);
        Assert.Equal(player.gameObject, weapon.followingObject);
    }

    [Fact]
    public void FieldOnAGravityFieldFreezesThePlayerInsideIt()
    {
        TimeFreezer weapon = WeaponScene(out CharacterMove player);
        GameObject gravityField = Level.Make("GravityField", new Vector3(2f, 1f), "GravityField");
        Level.Shape<BoxCollider2D>(gravityField, 1f, 1f, true);
        // The field's freeze radius of 3 takes in the player standing at x 0, and freezing the
        // field freezes the player too.
        gravityField.AddComponent<GravityField>().timeFreezerRadius = 3f;
        Engine.Run(2);
        Scene.Press("FollowPlayerMode", 60);
        Assert.Equal(0f, player.timeStopFloat);
        Scene.Press("Jump", 5);
        // A jump inside the frozen field leaves the player's gravity scale at 0.5.
        Assert.Equal(0.5f, player.Body().gravityScale);

        // Walking left for 40 frames takes the player out of the field, which unfreezes them and
        // sets gravity scale to 3.
        Input.SetAxis("Horizontal", -1f);
        Engine.Run(40);
        Assert.Equal(1f, player.timeStopFloat);
        Assert.Equal(3f, player.Body().gravityScale);
    }
}
