/*
 * Runs the character motor with its user control, its following camera, jump-through platforms and
 * a zombie enemy, in a scene put together by Build. The constructor registers Build under the
 * scene name and loads the scene. xUnit makes a new instance for each test, so every test begins
 * in a freshly built scene. A scene restart runs Build again, which points hero, fritzy and cam at
 * the new objects. Tests drive the control through Input axes and buttons, step frames, and check
 * position, animator parameters, HP and tags, taking 60 steps as one second.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityStandardAssets._2D;
using Xunit;

// The older motors: PlatformerCharacter2D2 (driven by Platformer2DUserControl2) with its ProCamera2D,
// JumpThrough platforms, and WinterZomb1Control driving a PlatformerEnemy2D toward that character.
public class OlderMotorsTests : SceneTest
{
    const string Scene = "older";
    const int PlatformLayer = 9;   // JumpThrough's m_Layer, the character's block_Layer

    PlatformerCharacter2D2 hero;
    DogeScript fritzy;
    GameObject cam;

    public OlderMotorsTests()
    {
        Level.Prefabs();
        Host.Scene(Scene, Build);
        Host.Load(Scene);
    }

    Animator Anim { get { return hero.GetComponent<Animator>(); } }
    /// <summary>
    /// The character's ground mask includes the platform layer, so it can stand on a JumpThrough.
    /// </summary>
    static int Mask { get { return (1 << Level.Ground) | (1 << PlatformLayer); } }

    // The scene: ground, Fritzy, the character as its prefab is laid out (its box and the children it finds)
    // and a camera whose ProCamera2D follows it.
    void Build()
    {
        // The ground's top is at y 0. The character's 2-high box is raised by 1, so its feet rest
        // at y 0, which is the value the y assertions expect.
        Level.Block("Ground", 0f, -0.5f, 60f, 1f, Level.Ground);
        GameObject doge = Level.Make("Fritzy", -1f, 0.5f, null, "Doge");
        fritzy = doge.AddComponent<DogeScript>();
        doge.SetActive(true);

        GameObject player = Level.Make("Player", 0f, 0f, null, "Player");
        player.AddComponent<Animator>();
        Level.Box(player, 1f, 2f).offset = new Vector2(0f, 1f);
        player.AddComponent<Rigidbody2D>();
        foreach (string child in new[] { "GroundCheck", "CeilingCheck", "Hand", "Armor0", "Armor1" })
            Level.Make(child, 0f, child == "Hand" ? 1f : 0f, player.transform).SetActive(true);
        for (int i = 0; i < 2; i++) player.transform.Find("Armor" + i).gameObject.AddComponent<SpriteRenderer>();
        Level.Box(Level.Make("PushBlock", 0.5f, 1f, player.transform), 0.5f, 1.5f, true).gameObject.SetActive(true);

        cam = Level.Make("Main Camera", 0f, 1f, null, "MainCamera");
        cam.transform.position = new Vector3(0f, 1f, -10f);
        cam.AddComponent<Camera>();
        var follow = Add<ProCamera2D>(cam, ("m_Targets", new List<Transform> { player.transform }));
        hero = Add<PlatformerCharacter2D2>(player, ("m_WhatIsGround", (LayerMask)Mask), ("m_Fritzy", fritzy), ("gameCam", follow), ("m_Can_Throw", true));
        player.AddComponent<Platformer2DUserControl2>();
    }

    static JumpThrough Platform(float x, float y, bool allow)
    {
        // The box is 3 wide and 0.5 high, so a platform at y 2.75 has its top at 3, where the
        // character lands.
        GameObject go = Level.Make("JumpThrough", x, y);
        Level.Box(go, 3f, 0.5f);
        go.AddComponent<PlatformEffector2D>();
        return Add<JumpThrough>(go, ("m_JumpThrough", allow));
    }

    // A WinterZomb1 as its prefab is laid out: the children PlatformerEnemy2D finds, its "Enemy" hit zone.
    PlatformerEnemy2D Zombie(float x, params (string field, object value)[] enemyFields)
    {
        GameObject go = Level.Make("WinterZomb1", x, 0f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>();
        Level.Box(go, 1f, 2f).offset = new Vector2(0f, 1f);
        foreach (string child in new[] { "GroundCheck", "CeilingCheck", "Hand" }) Level.Make(child, 0f, 0f, go.transform).SetActive(true);
        Level.Box(Level.Make("EnemyHitZone", 0f, 1f, go.transform, "Enemy"), 1f, 2f, true).gameObject.SetActive(true);
        var enemy = go.AddComponent<PlatformerEnemy2D>();
        Host.Set(enemy, "m_WhatIsGround", (LayerMask)(1 << Level.Ground));
        // Per-test overrides such as m_HP go in after the ground mask and before the control that
        // drives the enemy is added.
        Level.Set(enemy, enemyFields);
        // Random direction changes are turned off so they don't enter the positions the tests
        // assert.
        Add<WinterZomb1Control>(go, ("m_Player", hero), ("m_Random_Dir_Changes", false));
        return enemy;
    }

    // The control reads a press in Update and hands it on in the next frame's FixedUpdate.
    void Press(string button)
    {
        // The button is held for one frame and then released, so it counts as a single press.
        Input.SetButton(button, true);
        Host.Step();
        Input.SetButton(button, false);
        Host.Step();
    }

    [Fact]
    public void RunsOnTheGroundAndTurnsToFaceLeft()
    {
        Input.SetAxis("Horizontal", 1f);
        Host.Step(30);
        // 30 frames at full axis reach about x 5, with the Speed parameter at 1.
        Assert.Equal(5f, hero.transform.position.x, 1);
        Assert.Equal(0f, hero.transform.position.y, 2);
        Assert.Equal(1f, Anim.GetFloat("Speed"));
        Input.SetAxis("Horizontal", -1f);
        // Six frames of reversed input flip the character to scale x −1 and start it back to the
        // left.
        Host.Step(6);
        Assert.True(hero.transform.position.x < 5f);
        Assert.Equal(-1f, hero.transform.localScale.x);
    }

    [Fact]
    public void JumpsFromTheGroundAndLands()
    {
        // The first step lets the character settle on the ground before the jump.
        Host.Step();
        Press("Jump");
        Host.Step(29);
        Assert.True(hero.transform.position.y > 2f);
        Assert.False(Anim.GetBool("Ground"));
        Host.Step(60);
        Assert.Equal(0f, hero.transform.position.y, 2);
        Assert.True(Anim.GetBool("Ground"));
    }

    [Fact]
    public void ProCameraFollowsTheRunningCharacterKeepingItsDepth()
    {
        Input.SetAxis("Horizontal", 1f);
        Host.Step(60);
        Input.SetAxis("Horizontal", 0f);
        Host.Step(60);
        Vector3 at = cam.transform.position;
        Assert.Equal(hero.transform.position.x, at.x, 1);
        Assert.Equal(hero.transform.position.y, at.y, 1);
        // The camera follows x and y but keeps the −10 depth it was built with.
        Assert.Equal(-10f, at.z);
    }

    [Fact]
    public void DropsThroughAJumpThroughThatAllowsIt()
    {
        Platform(0f, 2.75f, true);
        hero.transform.position = new Vector3(0f, 3.5f, 0f);
        Host.Step(60);
        // The character lands on the platform top at 3. Down plus jump then drops it through to
        // the ground, after which it is on layer 18.
        Assert.Equal(3f, hero.transform.position.y, 2);
        Input.SetAxis("Vertical", -1f);
        Press("Jump");
        Input.SetAxis("Vertical", 0f);
        Host.Step(90);
        Assert.Equal(0f, hero.transform.position.y, 2);
        Assert.Equal(18, hero.gameObject.layer);
    }

    [Fact]
    public void ThrowsItsWeaponWhenTheAttackStateIsEntered()
    {
        Host.Step();
        Press("Attack");
        // The press only sets Attack. The throw happens on entering a state tagged atk, which the
        // test plays by hand.
        Assert.True(Anim.GetBool("Attack"));
        Anim.SetStateTag("shootRegular", "atk");
        Anim.Play("shootRegular");
        Host.Step(3);
        GameObject thrown = Assert.Single(GameObject.FindGameObjectsWithTag("WeaponThrown"));
        Assert.Equal("ThrowWep1(Clone)", thrown.name);
        float x = thrown.transform.position.x;
        Host.Step(6);
        // The thrown clone travels right, more than one unit in six frames.
        Assert.True(thrown.transform.position.x > x + 1f);
    }

    [Fact]
    public void DownAndJumpOnAJumpThroughThatForbidsItIsAPlainJump()
    {
        // With m_JumpThrough false, down plus jump is an ordinary jump: above 4 after 20 frames,
        // and back on the top at 3 afterwards.
        Platform(0f, 2.75f, false);
        hero.transform.position = new Vector3(0f, 3.5f, 0f);
        Host.Step(60);
        Input.SetAxis("Vertical", -1f);
        Press("Jump");
        Input.SetAxis("Vertical", 0f);
        Host.Step(20);
        Assert.True(hero.transform.position.y > 4f);
        Host.Step(70);
        Assert.Equal(3f, hero.transform.position.y, 2);
    }

    [Fact]
    public void HurtByAnEnemyItIsKnockedBackWithoutControl()
    {
        Host.Step();
        Zombie(0.5f);
        Host.Step(2);
        // The overlapping zombie takes one HP (2 → 1). Knockback pushes the character left, away
        // from the enemy on its right, and horizontal input is ignored, so LeftOrRight stays
        // false.
        Assert.Equal(1, (int)Get(hero, "m_HP"));
        Assert.True(Anim.GetBool("Knockback"));
        Assert.True(hero.GetComponent<Rigidbody2D>().velocity.x < 0f);
        Input.SetAxis("Horizontal", 1f);
        Host.Step(10);
        Assert.False(Anim.GetBool("LeftOrRight"));
    }

    [Fact]
    public void KilledByAnEnemyItRevivesOnFritzysMP()
    {
        Host.Set(hero, "m_HP", 1);
        Host.Step();
        Zombie(0.5f);
        Host.Step(2);
        Assert.Equal(0, (int)Get(hero, "m_HP"));
        Assert.True(Anim.GetBool("Dead"));
        Host.Step(60);   // m_Respawn_Countdown_Time
        Assert.Equal(2, (int)Get(hero, "m_HP"));
        Assert.False(Anim.GetBool("Dead"));
        // Fritzy's life meter is high enough, so the character revives at 2 HP and the meter ends
        // at 22.
        Assert.Equal(22f, fritzy.getLifeMeter());
    }

    [Fact]
    public void KilledWithTooLittleMPTheSceneRestarts()
    {
        Host.Set(hero, "m_HP", 1);
        Host.Set(fritzy, "m_LifeMeter", 10f);
        // dead keeps the old character. After the restart it compares equal to null, while hero is
        // the rebuilt one with 2 HP and Fritzy's meter at 36.
        PlatformerCharacter2D2 dead = hero;
        Host.Step();
        Zombie(0.5f);
        Host.Step(62);   // m_Restart_Countdown_Time, then the load at the frame's end
        Assert.True(dead == null);
        Assert.Equal(2, (int)Get(hero, "m_HP"));
        Assert.Equal(36f, fritzy.getLifeMeter());
    }

    [Fact]
    public void ZombieWalksTowardTheCharacterAndAttacksInReach()
    {
        Host.Step();
        PlatformerEnemy2D zombie = Zombie(-8f);
        Host.Step(20);
        // Starting at −8, the zombie walks toward the character at 0 and stops within reach,
        // between −3 and −2, with Attack set.
        Assert.InRange(zombie.transform.position.x, -7f, -3f);
        Assert.Equal(-1f, zombie.transform.localScale.x);
        Host.Step(30);
        Assert.InRange(zombie.transform.position.x, -3f, -2f);
        Assert.True(zombie.GetComponent<Animator>().GetBool("Attack"));
    }

    [Fact]
    public void ZombieWaitsOffScreenUntilTheFollowingCameraSeesIt()
    {
        Host.Step();
        PlatformerEnemy2D zombie = Zombie(16f);
        Host.Step(30);
        // At x 16 the zombie stays put while unseen. Running right for 50 frames brings the
        // camera, and with it the zombie, into view, and the zombie starts walking.
        Assert.Equal(16f, zombie.transform.position.x);
        Input.SetAxis("Horizontal", 1f);
        Host.Step(50);
        Input.SetAxis("Horizontal", 0f);
        Host.Step(10);
        Assert.True(zombie.transform.position.x < 16f);
    }

    [Fact]
    public void ZombieIsDestroyedByAWeapon()
    {
        Host.Step();
        PlatformerEnemy2D zombie = Zombie(4f);
        // A trigger tagged Weapon that overlaps the zombie destroys it within two frames.
        Level.Box(Level.Make("Sword", 4f, 1f, null, "Weapon"), 1f, 0.5f, true).gameObject.SetActive(true);
        Host.Step(2);
        Assert.True(zombie == null);
    }

    [Fact]
    public void ZombieHurtByAThrownWeaponStopsHurtingWhileFlashingAndTheWeaponGoes()
    {
        Host.Step();
        PlatformerEnemy2D zombie = Zombie(4f, ("m_HP", 2));
        // The thrown weapon takes one of the zombie's 2 HP and knocks it back. The zombie's hit
        // zone is untagged while it flashes, and the weapon itself is destroyed.
        var shot = (GameObject)Object.Instantiate(Resources.Load("ThrowWep1"), new Vector3(4f, 1f, 0f), Quaternion.identity);
        Host.Step(2);
        Assert.Equal(1, (int)Get(zombie, "m_HP"));
        Assert.True(zombie.GetComponent<Animator>().GetBool("Knockback"));
        Assert.Equal("Untagged", zombie.transform.Find("EnemyHitZone").tag);
        Assert.True(shot == null);
    }
}
