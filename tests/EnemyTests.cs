/*
 * Covers the ground, flying and ranged enemies. BasicEnemy, FlyingEnemy and Turret each build one
 * enemy with its hitboxes, child attack objects, animator and sounds, and set tuning fields by
 * name through Level.Set or Engine.Set, so those names must match the scripts' fields.
 * Random.InitState fixes the seed, so the basic enemy makes the same choice on every run: seed 1
 * gives the fast attack and seed 2 the heavy one, as the tests show. BasicEnemy and FlyingEnemy
 * start the player with 20 health so several hits can be counted, while Turret keeps the default
 * of 5.
 */
using UnityEngine;
using Xunit;

public class EnemyTests
{
    private static BasicEnemyBehaviour BasicEnemy(float playerX, int seed)
    {
        Scene.PlayerOnGround(playerX, 20);
        Random.InitState(seed);
        // The shockwave template is made inactive and registered under "Shockwave". The
        // heavy-attack test later finds its spawned copies as "Shockwave(Clone)".
        GameObject shockwave = Level.Make("Shockwave", Vector3.zero);
        Level.Shape<BoxCollider2D>(shockwave, 1f, 0.5f, true);
        shockwave.AddComponent<SpriteRenderer>();
        Level.Set(shockwave.AddComponent<Shockwave>(), "shockwaveSpeed", 6f, "lifeTime", 0.5f, "playerKnockbackVector", new Vector2(5f, 4f), "playerKnockbackTime", 0.3f, "onTouchDamageForPlayer", 1f);
        shockwave.SetActive(false);
        Resources.Add("Shockwave", shockwave);

        GameObject enemy = Level.Make("BasicEnemy", new Vector3(5f, 1f));
        Level.Shape<BoxCollider2D>(enemy, 1f, 1f, true);
        GameObject heavyAttack = Level.Make("HeavyAttack", new Vector3(5f, 0.5f), "Untagged", enemy.transform);
        // The heavy attack has a 400 by 100 pixel sprite and a 2 by 0.5 trigger. Like the fast
        // attack, it starts inactive, so neither attack hurts until the enemy uses it.
        heavyAttack.AddComponent<SpriteRenderer>().sprite = new Sprite(new Rect(0, 0, 400, 100));
        Level.Shape<BoxCollider2D>(heavyAttack, 2f, 0.5f, true);
        KnockBackHeavyAttack knockBack = heavyAttack.AddComponent<KnockBackHeavyAttack>();
        Level.Set(knockBack, "playerKnockbackVector", new Vector2(6f, 4f), "playerKnockbackTime", 0.3f, "onTouchDamageForPlayer", 2f);
        heavyAttack.SetActive(false);
        Level.Make("Attacksounds", new Vector3(5f, 1f), "Untagged", enemy.transform).AddComponent<AudioSource>();
        GameObject fastAttackObject = Level.Make("FastAttack", new Vector3(5f, 1f), "Untagged", enemy.transform);
        Level.Shape<BoxCollider2D>(fastAttackObject, 1.2f, 1f, true);
        FastAttack fastAttack = fastAttackObject.AddComponent<FastAttack>();
        Level.Set(fastAttack, "playerKnockbackDuration", 0.3f, "playerKnockbackVector", new Vector2(-5f, 4f), "fastAttackDamage", 2);
        fastAttack.enabled = false;
        BasicEnemyBehaviour basic = enemy.AddComponent<BasicEnemyBehaviour>();
        // The enemy spawns at x 5. It aggros at 6 units, attacks at 1.5 and may stray at most 8
        // from its spawn, and floatTimeIntervall is one second.
        Level.Set(basic, "ownAnimator", enemy.AddComponent<Animator>(), "floatTimeIntervall", 1f, "onTouchDamageForPlayer", 1f,
            "playerKnockbackVector", new Vector2(-5f, 4f), "aggroRange", 6f, "attackRange", 1.5f, "moveSpeed", 2f, "maxDistanceToSpawn", 8f,
            "playerKnockbackDuration", 0.3f, "fastAttack", fastAttack, "knockBackHeavyAttack", knockBack);
        Engine.Run(2);
        return basic;
    }

    [Fact]
    public void BasicEnemyIdlesTracksFacesAndAttacksThePlayerInRange()
    {
        // At x -10 the player is 15 away, beyond the aggro range of 6, so the enemy stays at x 5.
        BasicEnemyBehaviour enemy = BasicEnemy(-10f, 1);
        Engine.Run(50);
        Assert.Equal(5f, enemy.transform.position.x);
        CharacterMove player = Object.FindObjectOfType<CharacterMove>();
        // At x 9 the player is 4 away and inside aggro range. The enemy faces right and walks
        // toward the player, and an attack lands within 150 more steps.
        player.transform.position = new Vector3(9f, 0.5f);
        Engine.Run(25);
        Assert.True(enemy.facingRight);
        Assert.True(enemy.transform.position.x > 5.5f);
        Assert.True(enemy.GetComponent<Animator>().GetBool("Aggro"));
        Engine.Run(150);
        Assert.True(GameManager.Instance.currentHealth < 20);
    }

    [Fact]
    public void FastAttackDashesWithItsHitboxOnlyWhileItLasts()
    {
        // The player at x 6 is inside the 1.5 attack range. Touch damage is zeroed so that the 2
        // points lost come only from the fast attack's damage of 2.
        BasicEnemyBehaviour enemy = BasicEnemy(6f, 1);
        FastAttack fastAttack = enemy.fastAttack;
        enemy.onTouchDamageForPlayer = 0f;
        Engine.Run(25);
        Assert.True(fastAttack.enabled);
        Assert.Equal(CharacterMove.Playerstate.knockedBack, Object.FindObjectOfType<CharacterMove>().currentPlayerstate);
        Assert.Equal(18, GameManager.Instance.currentHealth);
        // A timeStopFloat of 0 freezes the enemy for 40 steps. The hitbox is still on 10 steps
        // after resuming and off 40 steps later, so the freeze paused the dash instead of letting
        // it run out during the stop.
        enemy.timeStopFloat = 0f;
        Engine.Run(40);
        enemy.timeStopFloat = 1f;
        Engine.Run(10);
        Assert.True(fastAttack.enabled);
        Engine.Run(40);
        Assert.False(fastAttack.enabled);
    }

    [Fact]
    public void HeavyAttackSendsTwoFadingShockwavesApart()
    {
        BasicEnemyBehaviour enemy = BasicEnemy(6f, 2);
        // After 52 steps there are two shockwaves. Over the next 10 steps they move apart and
        // start to fade, and with their 0.5 second lifetime both are gone 20 steps later.
        Engine.Run(52);
        Shockwave[] shockwaves = Object.FindObjectsOfType<Shockwave>();
        Assert.Equal(2, shockwaves.Length);
        float distance = Mathf.Abs(shockwaves[0].transform.position.x - shockwaves[1].transform.position.x);
        Engine.Run(10);
        Assert.True(Mathf.Abs(shockwaves[0].transform.position.x - shockwaves[1].transform.position.x) > distance);
        Assert.True(shockwaves[0].GetComponent<SpriteRenderer>().color.a < 0.9f);
        Engine.Run(20);
        Assert.Null(GameObject.Find("Shockwave(Clone)"));
        Assert.True(GameManager.Instance.currentHealth < 20);
    }

    [Fact]
    public void BasicEnemyGoesBackToSpawnPastItsLeash()
    {
        BasicEnemyBehaviour enemy = BasicEnemy(9f, 1);
        Engine.Run(5);
        // At x 14 the enemy is 9 from its spawn, past the leash of 8, and the player is far away,
        // so it walks back and ends exactly at x 5.
        enemy.transform.position = new Vector3(14f, 1f);
        Object.FindObjectOfType<CharacterMove>().transform.position = new Vector3(-10f, 0.5f);
        Engine.Run(300);
        Assert.Equal(5f, enemy.transform.position.x);
    }

    [Fact]
    public void BasicEnemyTouchHurtsOnceASecondAndNeverADashingPlayer()
    {
        BasicEnemyBehaviour enemy = BasicEnemy(-10f, 1);
        CharacterMove player = Object.FindObjectOfType<CharacterMove>();
        // An aggroRange of 0 keeps the enemy still. A dashing player who overlaps it takes
        // nothing.
        enemy.aggroRange = 0f;
        player.currentPlayerstate = CharacterMove.Playerstate.dashing;
        player.transform.position = new Vector3(5f, 1f);
        Engine.Run(3);
        Assert.Equal(20, GameManager.Instance.currentHealth);
        Engine.Run(30);
        // Turning gravity off keeps the player where it is placed inside the enemy's box. The
        // first touch takes 1, and renewed contact about 22 steps later takes nothing more.
        player.GetComponent<Rigidbody2D>().gravityScale = 0f;
        player.transform.position = new Vector3(5f, 1f);
        Engine.Run(2);
        Assert.Equal(19, GameManager.Instance.currentHealth);
        player.transform.position = new Vector3(5f, 1f);
        Engine.Run(20);
        player.transform.position = new Vector3(5f, 1f);
        Engine.Run(2);
        Assert.Equal(19, GameManager.Instance.currentHealth);
    }
}

public class FlyingAndRangedEnemyTests
{
    private static FlyingEnemyBehaviour FlyingEnemy(float playerX)
    {
        Scene.PlayerOnGround(playerX, 20);
        GameObject enemy = Level.Make("FlyingEnemy", new Vector3(5f, 4f));
        // LayerMask 1 covers layer 0 only. Layer 8 keeps the enemy's own collider out of its sight
        // raycasts, and zero gravity lets it hover at its spawn.
        enemy.layer = 8;
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Level.Shape<BoxCollider2D>(enemy, 0.8f, 0.8f, true);
        FlyingEnemyBehaviour flying = enemy.AddComponent<FlyingEnemyBehaviour>();
        Level.Set(flying, "ownAnimator", enemy.AddComponent<Animator>(), "attackSound", enemy.AddComponent<AudioSource>(), "raycastMask", (LayerMask)1,
            "onTouchDamage", 1, "aggroRange", 6f, "attackRange", 3f, "moveSpeed", 3f, "attackMoveSpeed", 2f, "flightHeight", 2f, "coolDownTime", 1f,
            "maxDistanceToSpawn", 8f, "playerKnockbackVector", new Vector2(-5f, 4f), "playerKnockbackDuration", 0.3f);
        return flying;
    }

    [Fact]
    public void FlyingEnemySwoopsWhereThePlayerWasThenClimbs()
    {
        // The player at x 8 is within aggro range. After the build-up the attack heads for
        // delayedPlayerPos, the player's earlier position (8, 0.5). The swoop hits for 1, and the
        // enemy then climbs more than 0.5 above its lowest point.
        FlyingEnemyBehaviour enemy = FlyingEnemy(8f);
        Engine.Run(4);
        Assert.True(enemy.aggro);
        Engine.Run(38);
        Assert.True(enemy.GetComponent<Animator>().GetBool("Attack"));
        Assert.Equal(new Vector3(8f, 0.5f), enemy.delayedPlayerPos);
        Engine.Run(25);
        Assert.Equal(19, GameManager.Instance.currentHealth);
        float lowest = enemy.transform.position.y;
        Engine.Run(20);
        Assert.True(enemy.transform.position.y > lowest + 0.5f);
    }

    [Fact]
    public void FlyingEnemyDoesNotSeeThroughAWallAndFliesHomeFromTheGround()
    {
        FlyingEnemyBehaviour enemy = FlyingEnemy(8f);
        // The wall between x 6.25 and 6.75 stands between the enemy and the player and blocks its
        // sight, so the enemy neither aggros nor moves.
        Level.Block("Wall", new Vector3(6.5f, 2f), 0.5f, 6f);
        Engine.Run(40);
        Assert.False(enemy.aggro);
        Assert.Equal(new Vector3(5f, 4f), enemy.transform.position);

        // Dropped to y 0.2, the enemy flies back to within 0.06 of its spawn (5, 4) in 60 steps.
        enemy.transform.position = new Vector3(5f, 0.2f);
        Engine.Run(60);
        Assert.True((enemy.transform.position - new Vector3(5f, 4f)).magnitude < 0.06f);
    }

    private static RangedEnemyBehaviour Turret(float playerX)
    {
        Scene.PlayerOnGround(playerX);
        // The projectile template is tagged Projectile, sits on layer 9 without gravity, and is
        // kept inactive as the thing the turret shoots.
        GameObject projectile = Level.Make("Projectile", Vector3.zero, "Projectile");
        projectile.layer = 9;
        projectile.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Level.Shape<CircleCollider2D>(projectile, 0.2f, 0f, true);
        Engine.Set(projectile.AddComponent<ProjectileScript>(), "projectileSpeed", 8f);
        projectile.SetActive(false);
        GameObject turret = Level.Make("Turret", new Vector3(5f, 3f));
        // The solid 1 by 1 box is the turret's body. The wider 1.2 trigger box is where touching
        // it knocks the player back.
        Level.Shape<BoxCollider2D>(turret, 1f, 1f, false);
        Level.Shape<BoxCollider2D>(turret, 1.2f, 1.2f, true);
        RangedEnemyBehaviour ranged = turret.AddComponent<RangedEnemyBehaviour>();
        ranged.projectile = projectile;
        Level.Set(ranged, "ownAnimator", turret.AddComponent<Animator>(), "attackInterval", 1f, "followSpeed", 5f,
            "playerKnockbackVector", new Vector2(5f, 3f), "playerKnockbackTime", 0.3f, "onTouchDamageForPlayer", 1f);
        // The tracker child's radius-6 trigger decides playerInSight. Ignoring collisions between
        // layers 9 and 10 keeps the turret's own shots from touching the tracker.
        GameObject tracker = Level.Make("Tracker", turret.transform.position, "Untagged", turret.transform);
        tracker.layer = 10;
        Physics2D.IgnoreLayerCollision(9, 10);
        Level.Shape<CircleCollider2D>(tracker, 6f, 0f, true);
        Engine.Set(tracker.AddComponent<RangedEnemyPlayerTracker>(), "rangedEnemyBehaviour", ranged);
        Engine.Run(2);
        return ranged;
    }

    [Fact]
    public void TurretAimsAtThePlayerInSightAndItsProjectileHurts()
    {
        // The player at (8, 0.5) is inside the tracker's range of (5, 3). Within 50 steps a shot
        // leaves along the normalised line to the player, hits for 1 (5 to 4) and is destroyed.
        // The turret keeps firing and lands a second hit 50 steps later.
        RangedEnemyBehaviour turret = Turret(8f);
        Assert.True(turret.playerInSight);
        Engine.Run(50);
        Assert.NotNull(turret.shotProjectile);
        Vector3 aim = turret.shotProjectile.GetComponent<ProjectileScript>().direction;
        Vector3 toPlayer = (new Vector3(8f, 0.5f) - turret.transform.position).normalized;
        Assert.True((aim - toPlayer).magnitude < 0.1f);
        Engine.Run(30);
        Assert.Equal(4, GameManager.Instance.currentHealth);
        Assert.Null(GameObject.Find("Projectile(Clone)"));

        Engine.Run(50);
        Assert.True(turret.playerInSight);
        Assert.Equal(3, GameManager.Instance.currentHealth);
    }

    [Fact]
    public void ProjectileBreaksOnAWallAndTouchingTheTurretKnocksBack()
    {
        RangedEnemyBehaviour turret = Turret(8f);
        // A wall at x 6.5 between the turret and the player destroys the shot, and health stays at
        // 5.
        Level.Block("Wall", new Vector3(6.5f, 3f), 0.5f, 2f);
        Engine.Run(80);
        Assert.Null(GameObject.Find("Projectile(Clone)"));
        Assert.Equal(5, GameManager.Instance.currentHealth);

        CharacterMove player = Object.FindObjectOfType<CharacterMove>();
        // At (4.3, 2) the player is inside the trigger box on the turret's left. The configured
        // knockback (5, 3) arrives with x -5, so its sign is turned away from the turret, and the
        // touch takes 1.
        player.transform.position = new Vector3(4.3f, 2f);
        Engine.Run(2);
        Assert.Equal(CharacterMove.Playerstate.knockedBack, player.currentPlayerstate);
        Assert.Equal(-5f, player.setKnockBackVector.x);
        Assert.Equal(4, GameManager.Instance.currentHealth);
    }
}
