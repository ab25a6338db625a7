using System.Linq;
using EZObjectPools;
using UnityEngine;
using Xunit;

// The ground enemies' motor PlatformerEnemy beside the real Maddi in the start's level: the skeleton's brain SkeleZomb1Input
// steering it, her weapons hurting and killing it, its blocking and magic-only rules, and its pooled EnemyProjectile shots.
public class EnemyMotorTests : MaddiTest
{
    // An enemy on the motor as the level lays it out, hunting Maddi with the skeleton's brain unless it stands still.
    PlatformerEnemy Foe(float x, float y, bool brain, params (string field, object value)[] fields)
    {
        // Tagged "Skele" when it has the brain, "Enemy" otherwise.
        PlatformerEnemy foe = Level.Enemy<PlatformerEnemy>("Skele1", x, y, brain ? "Skele" : "Enemy");
        Level.Set(foe, fields);
        // The brain is told who she is before the foe is activated.
        if (brain) foe.gameObject.AddComponent<SkeleZomb1Input>().setPlayer(maddi.gameObject);
        foe.gameObject.SetActive(true);
        return foe;
    }

    // One of her wand's shots, flying right from where it is put.
    static Projectile Shot(float x, bool magic = false)
    {
        var shot = (GameObject)Object.Instantiate(Resources.Load("Wand2Projectile"), new Vector3(x, 1f, 0f), Quaternion.identity);
        shot.GetComponent<Projectile>().setMagic(magic);
        return shot.GetComponent<Projectile>();
    }

    [Fact]
    public void ASkeletonLandsWalksToMaddiJumpsUpOntoHerPlatformAttacksAndDropsThroughItWhenSheIsBelow()
    {
        // Dropped from y 3, it lands on the ground within 30 frames.
        PlatformerEnemy skele = Foe(12f, 3f, true);
        Transform at = skele.transform;
        Animator anim = skele.GetComponent<Animator>();
        Host.Step(30);
        Assert.True(skele.isGrounded());
        Assert.Equal(0f, at.position.y, 2);
        float landed = at.position.x;
        Host.Step(15);
        Assert.True(at.position.x < landed - 1f, "walks left to her from " + landed + " to " + at.position.x);
        Assert.False(anim.GetBool("Attack"));
        maddi.transform.position = new Vector3(6f, 3.5f, 0f); // she goes up onto the jump-through platform
        // 150 frames to reach the platform, climb onto it and close in on her.
        Host.Step(150);
        Assert.Equal(3f, at.position.y, 2);
        Assert.InRange(at.position.x, 4.5f, 7.5f);
        Assert.True(anim.GetBool("Attack")); // beside her and level
        // She is put back on the ground, left of and below the platform.
        maddi.transform.position = new Vector3(2f, 0f, 0f);
        Host.Step(10);
        Assert.True(at.position.y < 2.5f && at.position.x > 4.5f, "drops through the platform: " + at.position);
        Host.Step(20);
        Assert.True(skele.isGrounded());
        Assert.Equal(0f, at.position.y, 2);
    }

    // A scene with no GameMaster (nor Maddi, who makes it): the enemy the camera sees still falls, lands and dies in a pit, the one off screen sleeps.
    [Fact]
    public void WithNoGameMasterInTheSceneAnEnemyOnScreenStillMovesAndDiesAndOneOffScreenSleeps()
    {
        Host.Reset();
        Level.Block("Ground", 0f, -0.5f, 60f, 1f, Level.Ground);
        // A camera at x 0 sees the foe at 2 but not the one at 20.
        Level.Make("Main Camera", 0f, 1f, null, "MainCamera").AddComponent<Camera>().gameObject.SetActive(true);
        PlatformerEnemy seen = Foe(2f, 3f, false), away = Foe(20f, 3f, false);
        // Zero input is sent each frame, as their brains would send it.
        for (int i = 0; i < 30; i++) { seen.Input(Vector2.zero); away.Input(Vector2.zero); Host.Step(); } // as their brains would
        Assert.True(seen.isGrounded());
        Assert.Equal(0f, seen.transform.position.y, 2);
        // Still at y 3: asleep off screen.
        Assert.Equal(3f, away.transform.position.y, 2);
        // The kill zone sits right under the foe that landed.
        Level.Box(Level.Make("Pit", 2f, 0.5f, null, "KillZone"), 2f, 1f, true).gameObject.SetActive(true);
        for (int i = 0; i < 2; i++) { seen.Input(Vector2.zero); Host.Step(); }
        Assert.False(seen.gameObject.activeSelf); // dies there, with no explosion to ask the GameMaster for
        Assert.DoesNotContain("Exception", heard.ToString());
    }

    [Fact]
    public void HerThrownWeaponAndWandShotHurtItWithAFlashAndTheLastHitKillsItWithSoulsTreasureAndScoreAfterItsDeathTime()
    {
        PlatformerEnemy foe = Foe(3f, 0f, false, ("m_HP", 2), ("m_Flash_Time", 0.5f), ("m_DeathTime", 0.5f), ("m_DeathScore", 250));
        // Its sprite is on the "Character" child.
        SpriteRenderer sprite = foe.transform.Find("Character").GetComponent<SpriteRenderer>();
        Host.Step(2);
        Sounds();
        Attack();
        Host.Step(10);
        Assert.Equal(1, foe.getHP());
        Assert.Empty(Live("ThrowWep" + maddi.getWeapon())); // put away as it hit
        Assert.Equal(new[] { "MaddiAttack", "EnemyHit" }, Sounds());
        var alphas = new System.Collections.Generic.HashSet<float>();
        for (int i = 0; i < 20; i++) { Host.Step(); alphas.Add(sprite.color.a); }
        Assert.Equal(new[] { 0f, 1f }, alphas.OrderBy(a => a));
        // 40 frames after the hit, past its 30-frame flash.
        Host.Step(10); // its flash time, 0.5 s
        Assert.Equal(1f, sprite.color.a);

        int score = maddi.getScore();
        // Weapon 7 is her wand.
        maddi.setWeapon(7);
        Anim.Play("Idle"); Host.Step(20);
        Random.InitState(3); // a treasure roll of two small coins
        Attack();
        Host.Step(10);
        Assert.Equal(0, foe.getHP());
        Assert.Equal(new[] { "MaddiAttack", "WeaponBreak", "EnemyDying", "SpawnExplode" }, Sounds()); // the shot put away, breaking
        // At 20 frames it is still dying. After 30 frames, its 0.5 s death time, it is gone.
        Host.Step(20);
        Assert.True(foe.gameObject.activeSelf);
        Host.Step(10); // its death time, 0.5 s
        Assert.Equal(new[] { "SpawnSouls", "EnemyDie" }, Sounds());
        Assert.False(foe.gameObject.activeSelf);
        Assert.Equal((1, 1, 2), (Live("Soul1").Length, Live("Soul2").Length, Live("Coin101").Length)); // its souls and treasure
        // Its m_DeathScore is 250.
        Assert.Equal(score + 250, maddi.getScore());
    }

    // A shot put beside it (dx from its middle, + is right) on the side it faces or its back: a side it blocks stops the shot,
    // except within that side's tolerance of its middle.
    [Theory]
    [InlineData(false, true, false, -0.5f, false)] // facing left, hit in front
    [InlineData(false, true, false, -0.1f, true)]  // within the front tolerance
    [InlineData(false, false, true, -0.5f, true)]  // blocks only from behind
    [InlineData(false, false, true, 0.4f, true)]   // within the back tolerance
    [InlineData(false, false, true, 0.7f, false)]
    [InlineData(true, true, false, 0.5f, false)]   // facing right, hit in front
    [InlineData(true, false, true, -0.7f, false)]
    [InlineData(true, false, true, -0.4f, true)]
    public void ItBlocksShotsFromTheSidesItGuardsBeyondTheirTolerances(bool facingRight, bool front, bool back, float dx, bool hurt)
    {
        // It is placed so that, once turned to her, it faces the way asked. The front guard yields
        // within 0.2 of its middle, the back within 0.6. For example, facing left, a shot at +0.4
        // is within 0.6 and hurts, while one at +0.7 is blocked.
        PlatformerEnemy foe = Foe(facingRight ? -4f : 4f, 0f, true, ("m_HP", 2), ("m_BlocksFromFront", front), ("m_BlocksFromBack", back),
            ("m_FrontTolerance", 0.2f), ("m_BackTolerance", 0.6f));
        Host.Step(3); // its brain turns it to her
        Projectile shot = Shot(foe.transform.position.x + dx);
        Host.Step();
        Assert.Equal(hurt ? 1 : 2, foe.getHP());
        Assert.False(shot.gameObject.activeSelf); // put away either way
    }

    [Fact]
    public void ABlockedThrownWeaponIsPutAwayAndOnlyMagicHurtsAMagicOnlyEnemy()
    {
        PlatformerEnemy guard = Foe(3f, 0f, false, ("m_HP", 2), ("m_BlocksFromFront", true));
        // A short flash and hurt time let the next hit count within 10 frames.
        PlatformerEnemy ghost = Foe(-3f, 0f, false, ("m_HP", 3), ("m_OnlyMagicHurts", true), ("m_Flash_Time", 0.1f), ("m_HurtTime", 0.1f));
        Host.Step(2);
        Attack();
        Host.Step(10);
        Assert.Equal(2, guard.getHP());
        Assert.Empty(Live("ThrowWep" + maddi.getWeapon()));

        Hold("Horizontal", -1f, 1); // she turns to the other
        // 20 idle frames before she can attack again.
        Anim.Play("Idle"); Host.Step(20);
        Attack();
        Host.Step(10);
        Assert.Equal(3, ghost.getHP());
        Assert.Empty(Live("ThrowWep" + maddi.getWeapon()));
        Projectile plain = Shot(-3f);
        Host.Step();
        Assert.Equal(3, ghost.getHP());
        Assert.False(plain.gameObject.activeSelf);
        // Only the magic shot costs it a point.
        Shot(-3f, magic: true);
        Host.Step(10);
        Assert.Equal(2, ghost.getHP());
        GameObject sword = Level.Make("MagicSword", -3f, 1f, null, "Weapon");
        Level.Box(sword, 1f, 0.5f, true);
        sword.SetActive(true);
        // "MagicSword" counts as magic.
        Host.Step();
        Assert.Equal(1, ghost.getHP());
    }

    [Fact]
    public void InItsShootRegularAttackItFiresOnePooledShotTheWayItFaces()
    {
        GameObject bone = Level.Make("SkeleBone", 0f, 0f);
        Level.Box(bone, 0.5f, 0.5f, true);
        bone.AddComponent<Rigidbody2D>().isKinematic = true;
        bone.AddComponent<SpriteRenderer>();
        bone.AddComponent<EnemyProjectile>();
        EZObjectPool.CreateObjectPool(bone, "SkeleBone", 4, false, true, true); // the level's shared pool its m_Weapon names
        var weapon = new (string, object)[] { ("m_Atk_Spawn_Weapon", true), ("m_Weapon", "SkeleBone") };
        PlatformerEnemy[] foes = { Foe(-4f, 0f, true, weapon), Foe(4f, 0f, true, weapon) }; // turned to her: right, left
        Host.Step(3);
        foreach (PlatformerEnemy foe in foes)
        {
            Animator anim = foe.GetComponent<Animator>();
            // Tagged "atk", shootRegular counts as its attack state.
            anim.SetStateTag("shootRegular", "atk");
            anim.Play("shootRegular");
        }
        Host.Step();
        Assert.Empty(Live("SkeleBone")); // not before its throw frame
        Sounds();
        // Set as each animation's throw frame would set it.
        foreach (PlatformerEnemy foe in foes) Host.Set(foe, "m_Can_Throw", true);
        Host.Step();
        Assert.Equal(new[] { "EnemyShoot", "EnemyShoot" }, Sounds());
        Host.Step(3);
        Transform[] bones = Live("SkeleBone").Select(b => b.transform).OrderBy(b => b.position.x).ToArray();
        Assert.Equal(2, bones.Length);
        // Each bone has flown over a unit from its thrower toward the middle: the left one to the
        // right, the right one to the left.
        Assert.True(bones[0].position.x > -4f + 1f && bones[1].position.x < 4f - 1f, bones[0].position + " " + bones[1].position);
        Assert.Empty(Sounds());
    }
}
