using EZObjectPools;
using UnityEngine;
using Xunit;

// The ceiling slime beside the real Maddi in the start's level: CeilingSlimeInput crawls it upside down along a ceiling,
// drops it on her, then hands it to its PlatformerEnemy motor and SlimeInput brain to walk the ground after her.
public class CeilingSlimeTests : MaddiTest
{
    // The slime as its prefab is laid out, under a ceiling: the enemy motor and the ground brain start disabled,
    // the root body (no gravity) crawls it, upside down. It starts at once (its start on screen needs a renderer on the root).
    static CeilingSlimeInput Slime(float x, params (string field, object value)[] fields)
    {
        Level.Block("Ceiling", x, 6.5f, 30f, 1f, Level.Ground);
        PlatformerEnemy motor = Level.Enemy<PlatformerEnemy>("CeilingSlime", x, 4f);
        GameObject go = motor.gameObject;
        motor.enabled = false;
        go.AddComponent<SlimeInput>().enabled = false;
        Rigidbody2D body = go.GetComponent<Rigidbody2D>();
        body.isKinematic = false;
        body.gravityScale = 0f;
        go.transform.eulerAngles = new Vector3(0f, 0f, 180f);
        var slime = Level.Add<CeilingSlimeInput>(go, ("m_Start_On_Screen", false), ("m_Move_Velocity_X", 2f)); // 2 units a second
        Level.Set(slime, fields);
        go.SetActive(true);
        return slime;
    }

    static float Crawl(CeilingSlimeInput slime) { return slime.GetComponent<Rigidbody2D>().velocity.x; }

    static bool OnCeiling(CeilingSlimeInput slime)
    {
        bool up = slime.transform.eulerAngles.z == 180f && !slime.GetComponent<Rigidbody2D>().isKinematic;
        bool down = slime.transform.eulerAngles.z == 0f && slime.GetComponent<Rigidbody2D>().isKinematic
            && slime.GetComponent<PlatformerEnemy>().enabled && slime.GetComponent<SlimeInput>().enabled;
        Assert.True(up != down, "half fallen at " + slime.transform.eulerAngles.z);
        return up;
    }

    [Fact]
    public void CrawlsAlongTheCeilingTurningWhenItStopsAndTowardMaddiWithinItsHuntDistance()
    {
        var slime = Slime(12f, ("m_Hunt_Within_Distance_X", 6f), ("m_Drop_Within_Distance_X", 1f), ("m_Start_Dir", -1f));
        Rigidbody2D body = slime.GetComponent<Rigidbody2D>();
        Host.Step();
        Assert.Equal(-2f, Crawl(slime), 3); // its start direction, kept at rest on its first frame
        Host.Step(30);
        body.velocity = Vector2.zero; // stopped, as a wall would
        Host.Step();
        Assert.Equal(-2f, Crawl(slime), 3); // no turn within its 1 s turn cooldown
        Assert.InRange(slime.transform.position.x, 10.9f, 11.1f);
        Host.Step(32);
        body.velocity = Vector2.zero;
        Host.Step();
        Assert.Equal(2f, Crawl(slime), 3);
        Hold("Horizontal", 1f, 60); // she walks to within 6 of it
        Assert.InRange(slime.transform.position.x - At.x, 1.5f, 6f);
        Assert.Equal(-2f, Crawl(slime), 3);
        Assert.True(OnCeiling(slime));
        Assert.Equal(4f, slime.transform.position.y);
    }

    [Fact]
    public void CrawlsItsMoveVelocityInUnitsASecond()
    {
        var slime = Slime(12f, ("m_Move_Velocity_X", 1f), ("m_Drop_Within_Distance_X", 1f)); // hunting her, on its left
        Host.Step(61);
        Assert.Equal(-1f, Crawl(slime), 3);
        Assert.Equal(11f, slime.transform.position.x, 2);
    }

    [Fact]
    public void DropsOnMaddiBelowWithinItsDropDistanceThenWalksAlongTheGroundTowardHer()
    {
        var slime = Slime(6f, ("m_Drop_Within_Distance_X", 3f));
        Host.Step(85);
        Assert.True(OnCeiling(slime), "still up at " + slime.transform.position);
        Sounds();
        Host.Step(10);
        Assert.False(OnCeiling(slime));
        Assert.Equal(new[] { "SLIMEFELLFROMCEIL" }, Sounds());
        float x = slime.transform.position.x;
        Assert.InRange(x, 2.9f, 3.1f);
        Host.Step(25);
        Assert.Equal(0f, slime.transform.position.y, 3); // landed
        Assert.True(slime.transform.position.x < x - 1f, "walks toward her from " + x + " to " + slime.transform.position.x);
        Host.Step(30);
        Assert.InRange(slime.transform.position.x - At.x, -1.5f, 1.5f); // about her, turning within its overshoot
        Assert.Empty(Sounds());
    }

    [Theory]
    [InlineData("Weapon", null, false, true)]
    [InlineData("WeaponThrown", "ThrowWep1", false, true)] // put away
    [InlineData("Projectile", "Wand1Projectile", false, true)] // put away
    [InlineData("SlimeDrop", null, false, true)]
    [InlineData("Projectile", "Wand1Projectile", true, false)] // an enemy's shot passes
    public void DropsWhenHitByHerWeaponThrownWeaponOrShotOrASlimeDropTrigger(string tag, string prefab, bool enemyShot, bool drops)
    {
        var slime = Slime(12f, ("m_Drop_Within_Distance_X", 2f));
        Host.Step(5);
        Vector3 at = new Vector3(slime.transform.position.x, 3.5f, 0f); // on its hanging body
        GameObject hit = prefab != null ? (GameObject)Object.Instantiate(Resources.Load(prefab), at, Quaternion.identity) : Level.Make("Hit", at.x, at.y, null, tag);
        if (prefab == null) { Level.Box(hit, 0.5f, 0.5f, true); hit.SetActive(true); }
        if (enemyShot) Host.Set(hit.GetComponent<Projectile>(), "m_IsEnemy", true);
        Sounds();
        Host.Step();
        Assert.Equal(drops, !OnCeiling(slime));
        Assert.Equal(drops ? new[] { "SLIMEFELLFROMCEIL" } : new string[0], Sounds());
        Assert.Equal(prefab == null || !drops, hit.activeSelf);
    }

    [Fact]
    public void NeitherCrawlsNorDropsWhilePausedAndStandsStillOnTheGroundWhileEnemiesArePaused()
    {
        var slime = Slime(3f); // she is below within its drop distance
        EZObjectPool.setPaused(true);
        Host.Step(30);
        Assert.True(OnCeiling(slime));
        Assert.Equal(new Vector3(3f, 4f, 0f), slime.transform.position);
        EZObjectPool.setPaused(false);
        Host.Step();
        Assert.False(OnCeiling(slime));
        Host.Step(30);
        EZObjectPool.setEnemyPaused(true);
        Host.Step(60); // slowing to a stop
        float x = slime.transform.position.x;
        Host.Step(20);
        Assert.InRange(slime.transform.position.x - x, -0.02f, 0.02f); // walking, it covers 2 units in that time
        Assert.Equal(0f, slime.transform.position.y, 3);
    }
}
