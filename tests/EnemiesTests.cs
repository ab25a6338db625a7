using Type = System.Type;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using Xunit;

// The flying, shooting, one-hit and worm enemies, each beside the real Maddi in the start's level:
// RegularFlyer, SwoopingFlyer, MovingDamageEnemy, DieAnimEndOrDamage, PlanterShooter1 with StaticShooter, stg1Worm.
public class EnemiesTests : MaddiTest
{
    Animator Anim { get { return maddi.GetComponent<Animator>(); } }

    // An enemy as its prefab is laid out beside her: tagged "Enemy", a sprite, an animator, a trigger, its DamageStatus,
    // the child its script looks up, then the script with Maddi as its player and its fields.
    static Component Foe(Type script, string name, float x, float y, string child, params (string field, object value)[] fields)
    {
        GameObject go = Level.Make(name, x, y, null, "Enemy");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        Level.Box(go, 1f, 1f, true);
        go.AddComponent<DamageStatus>();
        if (child != null) Level.Make(child, 0f, 0.5f, go.transform).SetActive(true);
        Component c = go.AddComponent(script);
        if (script != typeof(DieAnimEndOrDamage)) Host.Set(c, "m_Player", GameObject.FindWithTag("Player"));
        foreach (var (field, value) in fields) Host.Set(c, field, value);
        go.SetActive(true);
        return c;
    }

    static T Foe<T>(string name, float x, float y, string child, params (string field, object value)[] fields) where T : Component
    {
        return (T)Foe(typeof(T), name, x, y, child, fields);
    }

    // Maddi attacks as her animation would, at its throw frame: she throws her weapon (or shoots her wand) ahead.
    // Another attack needs her back out of the attack state for a while first.
    void Throw(int idleFrames = 0)
    {
        Anim.Play("Idle"); Host.Step(idleFrames);
        Press("Attack", 0); Anim.SetStateTag("shootRegular", "atk"); Anim.Play("shootRegular"); Host.Set(maddi, "m_Can_Throw", true); Host.Step();
    }

    // How many copies a pool has handed out and are live (the pool's own object carries the name too).
    static int Out(string name) { return Object.FindObjectsOfType<Transform>().Count(t => t.name == name && t.gameObject.activeInHierarchy && t.GetComponent<EZObjectPool>() == null); }

    [Theory]
    [InlineData(typeof(RegularFlyer), 15f)]  // wakes when she comes within 14 across
    [InlineData(typeof(SwoopingFlyer), 11.5f)] // wakes when it comes into view
    public void AFlyerWakesAsMaddiNearsLaunchesSwoopsAtHerAndDiesToHerWeaponWithSoulsTreasureAndScore(Type type, float x)
    {
        Transform bat = Foe(type, "Bat", x, 1f, "LaunchOffset").transform;
        Animator anim = bat.GetComponent<Animator>();
        Host.Step();
        Assert.False(anim.GetBool("Awake"));
        Hold("Horizontal", 1f, 20);
        Host.Step(20);
        Assert.True(anim.GetBool("Awake"));
        anim.Play("launch");
        Host.Step(122); // its launch time, 2 s
        Assert.Equal(x, bat.position.x);
        Assert.Equal(1.5f, bat.position.y, 3); // up to its launch offset
        anim.Play("fly");
        Host.Step(30);
        Assert.True(anim.GetBool("Fly"));
        Assert.InRange(bat.position.x, x - 4.5f, x - 3.5f);
        Assert.InRange(bat.position.y, 0.9f, 1.2f); // dipping along its curve
        int score = maddi.getScore();
        Sounds();
        Throw();
        Host.Step(20);
        Assert.True(anim.GetBool("Death"), type.Name + " at " + bat.position + " maddi " + At);
        Assert.Equal("Untagged", bat.tag);
        Assert.Equal(new[] { "MaddiAttack", "EnemyDying" }, Sounds());
        Random.InitState(1); // a treasure roll of small coins
        Host.Step(42); // its death time, 0.7 s
        Assert.False(bat.gameObject.activeSelf);
        Assert.Equal(score + 100, maddi.getScore());
        Assert.Equal(new[] { "SpawnSouls", "EnemyDie" }, Sounds());
        Assert.Equal(1, Out("Soul1"));
        Assert.InRange(Out("Coin101"), 1, 3);
    }
}
