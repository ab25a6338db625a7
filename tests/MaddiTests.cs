/*
 * Two fixtures: MaddiTests walks Maddi to the left wall and lets the start's own attack and death
 * states run, pressing Attack through Program and waiting out a death and its respawn.
 * PlatformerWeaponTests builds its own ground and a boulder carrying a PlatformerWeapon motor and
 * a Projectile, and checks that it lands and rolls right while the motor stays enabled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MaddiTests : MaddiTest
{
    [Fact]
    public void TheHorizontalAxisWalksMaddiAndAWallStopsHer()
    {
        Host.Step(5);
        float start = At.x;
        Hold("Horizontal", 1f, 30);
        Assert.True(At.x > start + 2f, "walked right to " + At.x);
        Hold("Horizontal", -1f, 300);
        // She stops half a unit right of the wall at x = -10, at -9.5.
        Assert.Equal(-10f + 0.5f, At.x, 1);
        Assert.Equal(0f, At.y, 2);
    }

    [Fact]
    public void TheStartPlaysHerAttackAndDeathStatesSoATypedAttackThrowsAndADeathRevives()
    {
        Program.Press("Attack", 10);
        Assert.Contains("MaddiAttack", Sounds());
        Assert.Single(Object.FindObjectsOfType<WeaponThrown>());
        maddi.forceHP(1);
        maddi.setInvincibleTime(0f);
        GameObject enemy = Level.Make("Enemy", At.x, 1f, null, "Enemy");
        Level.Box(enemy, 1f, 1f, true);
        enemy.SetActive(true);
        // 200 frames cover her death and the respawn countdown; the sounds are then filtered so
        // only their order is checked.
        Program.Step(200);
        Assert.Equal(new[] { "MaddiDie", "MaddiSpawn" }, Sounds().Where(s => s == "MaddiDie" || s == "MaddiSpawn"));
        Assert.Equal(2, maddi.getHP());
    }
}

public class PlatformerWeaponTests : SceneTest
{
    [Fact]
    public void AProjectileHandsItsRollToPlatformerWeaponWhichFallsOntoTheGroundAndRollsAlongIt()
    {
        // These pool flags are shared across scenes, so they are cleared before the boulder is
        // meant to move.
        EZObjectPools.EZObjectPool.setPaused(false); EZObjectPools.EZObjectPool.setCutscene(false); EZObjectPools.EZObjectPool.setSlowMo(false);
        Level.Block("Ground", 0f, -0.5f, 40f, 1f, Level.Ground);
        var boulder = Make("Boulder", 0f, 3f);
        boulder.SetActive(false);
        boulder.AddComponent<SpriteRenderer>();
        Box(boulder, 1f, 1f, trigger: true);
        var motor = boulder.AddComponent<PlatformerWeapon>();
        Host.Set(motor, "collisionMask", (LayerMask)(1 << Level.Ground));
        Add<Projectile>(boulder, ("m_Dir", 0), ("m_SpawnBrokenOnDie", false));
        Host.Step(120);
        // A 1-unit box resting on ground whose top is at y = 0 has its centre at 0.5.
        Assert.Equal(0.5f, boulder.transform.position.y, 2);
        Assert.True(boulder.transform.position.x > 15f, "rolled right to " + boulder.transform.position.x);
        Assert.True(motor.enabled);
    }
}
