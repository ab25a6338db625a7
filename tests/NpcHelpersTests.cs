using System.Linq;
using UnityEngine;
using Xunit;

// The friendly NPCs on the NPC motor (PlatformerNPC) beside the real Maddi in the start's level:
// Guk (GukInput) follows her, hunts enemies in reach and teleports back to her; the old man (OldMan1Input) wakes on an enemy,
// attacks it and walks home.
public class NpcHelpersTests : MaddiTest
{
    // An NPC as its prefab is laid out, like an enemy's (Level.Enemy): the animator, box and kinematic body on the root, with a
    // sprite there too (the brains read the root's renderer for being on screen), a trigger child for what comes within reach,
    // and under "Character" the sprite, the children the motor finds and its "NPCHitZone", tagged "Weapon" (what the motor
    // sets it back to after a flash), that hurts enemies it touches. Then the brain with Maddi as its player, active.
    T Npc<T>(string name, float x, float reach) where T : MonoBehaviour
    {
        GameObject npc = Level.Make(name, x, 0f);
        npc.AddComponent<Animator>().Play("Idle");
        npc.AddComponent<SpriteRenderer>();
        Box(npc, 1f, 2f).offset = new Vector2(0f, 1f);
        npc.AddComponent<Rigidbody2D>().isKinematic = true;
        // The box is centred on the NPC, so its width is twice the reach. A reach of 5 gives a
        // 10-wide box that covers 5 either side.
        Box(Level.Make("Reach", 0f, 1f, npc.transform), reach * 2f, 2f, true);
        GameObject character = Level.Make("Character", 0f, 0f, npc.transform);
        character.AddComponent<SpriteRenderer>();
        foreach (string child in new[] { "GroundCheck", "CeilingCheck", "Hand" })
            Level.Make(child, 0f, child == "Hand" ? 1f : 0f, character.transform);
        Box(Level.Make("NPCHitZone", 0f, 1f, character.transform, "Weapon"), 1f, 2f, true);
        // The root stays inactive while the motor and brain get their fields, so they wake only at
        // the SetActive below. Every child is already active, so all of them start with it.
        foreach (Transform t in npc.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(t != npc.transform);
        Level.Add<PlatformerNPC>(npc, ("collisionMask", (LayerMask)((1 << Level.Ground) | (1 << Level.Walls))));
        T brain = Level.Add<T>(npc, ("m_Player", maddi.gameObject));
        npc.SetActive(true);
        return brain;
    }

    // A skeleton on the enemy motor, standing, or walking at Maddi with its brain.
    static PlatformerEnemy Foe(float x, bool hunts = false)
    {
        PlatformerEnemy foe = Level.Enemy<PlatformerEnemy>("Skele", x, 0f);
        if (hunts) Host.Set(foe.gameObject.AddComponent<SkeleZomb1Input>(), "m_Player", GameObject.FindWithTag("Player"));
        foe.gameObject.SetActive(true);
        return foe;
    }

    // Steps until the NPC asks to attack (at most a number of frames), then plays its attack as its animation would,
    // up to its throw frame and back to "Idle".
    static bool Swing(Component npc, int frames)
    {
        Animator anim = npc.GetComponent<Animator>();
        for (int i = 0; i < frames && !anim.GetBool("Attack"); i++) Host.Step();
        if (!anim.GetBool("Attack")) return false;
        anim.SetStateTag("attack", "atk");
        anim.Play("attack");
        // This sets the flag the attack's throw frame would set, so the hit zone acts during these
        // 10 frames.
        Host.Set(npc.GetComponent<PlatformerNPC>(), "m_Can_Throw", true);
        Host.Step(10);
        anim.Play("Idle");
        Host.Step();
        return true;
    }

    [Fact]
    public void GukWalksAfterMaddiStopsWithinItsStopDistanceAndJumpsWhenSheStandsHigher()
    {
        Transform guk = Npc<GukInput>("Guk", -3f, 5f).transform;
        Hold("Horizontal", 1f, 60);
        Host.Step(60);
        Assert.True(guk.position.x > 0f);
        Assert.InRange(At.x - guk.position.x, 6f, 8f); // its stop distance, 8
        Assert.Equal(0f, guk.position.y, 2);

        Level.Block("Ledge", At.x + 2f, 5f, 4f, 1f, Level.Ground);
        maddi.transform.position = new Vector3(At.x + 2f, 5.5f, 0f); // more than 5 above it
        Sounds();
        Host.Step(15);
        Assert.Contains("NPCJump", Sounds());
        Assert.True(guk.position.y > 2f);
    }

    [Fact]
    public void GukHuntsAnEnemyInReachAttacksItAndItsHitZoneKillsIt()
    {
        GukInput guk = Npc<GukInput>("Guk", 3f, 5f);
        PlatformerEnemy foe = Foe(9f, true);
        Assert.True(Swing(guk, 30));
        // Guk stops 2 to 5 short of the foe, so the swing lands from its attack distance and not
        // from contact.
        Assert.InRange(foe.transform.position.x - guk.transform.position.x, 2f, 5f); // within its attack distance
        Assert.Contains("NPCAttack", Sounds());
        Host.Step(30);
        Assert.Equal(0, foe.getHP());
        Assert.Contains("EnemyDie", Sounds());
        // The foe walks at Maddi but ends up to Guk's right, so it was Guk that stopped it.
        Assert.True(foe.transform.position.x > guk.transform.position.x); // met Guk, not Maddi
    }

    [Fact]
    public void GukOffScreenForItsTimeTeleportsToMaddiWithItsEffect()
    {
        Transform guk = Npc<GukInput>("Guk", -15f, 5f).transform; // behind the left wall
        Host.Step(170);
        Assert.Equal(-15f, guk.position.x, 2);
        Assert.Empty(Live("armorOnEffect"));
        // 170 frames is still short of its 3 s off screen, and 185 is past it. So the teleport
        // happens in between.
        Host.Step(15); // 3 s off screen
        Assert.Equal(At, guk.position);
        Assert.Single(Live("armorOnEffect"));
        Assert.Contains("GUKTPTOMADDI", Sounds());
    }

    [Fact]
    public void TheOldManWakesOnAnEnemyAttacksItFourTimesThenWalksHomeAndGoesOffScreen()
    {
        Host.Step();
        maddi.transform.position = new Vector3(4f, 0f, 0f);
        OldMan1Input oldMan = Npc<OldMan1Input>("OldMan", 7f, 4f);
        Animator anim = oldMan.GetComponent<Animator>();
        Host.Step(10);
        Assert.False(anim.GetBool("Wake"));
        Foe(10f);
        Host.Step(2);
        Assert.True(anim.GetBool("Wake"));
        Assert.False(Swing(oldMan, 30)); // asleep until its waking animation ends
        // The waking animation is marked as ended by hand, which lets him start attacking.
        Host.Set(oldMan.GetComponent<PlatformerNPC>(), "m_Anim_Finished", true);
        // Each of the four swings must come within 120 frames, which bounds his wait between
        // attacks.
        for (int n = 0; n < 4; n++) Assert.True(Swing(oldMan, 120));
        Assert.Equal(4, Sounds().Count(s => s == "NPCAttack"));
        Assert.False(Swing(oldMan, 130)); // none once its 2 s cooldown after the fourth is over
        Host.Step(30);
        Assert.True(oldMan.transform.position.x < 5f); // home is to his left
        Assert.True(oldMan.gameObject.activeSelf);
        Host.Step(80);
        Assert.False(oldMan.gameObject.activeSelf); // walked home out of view
    }

    [Fact]
    public void TheOldManTurnsToAnEnemyOnHisLeftAndKeepsAttackingItPastFour()
    {
        OldMan1Input oldMan = Npc<OldMan1Input>("OldMan", 3f, 4f);
        // Marked awake before the foe appears, so he attacks without waiting to wake.
        Host.Set(oldMan.GetComponent<PlatformerNPC>(), "m_Anim_Finished", true);
        Foe(0.5f);
        // Five swings here, one more than the old man stops at when the foe is on his right.
        for (int n = 0; n < 5; n++) Assert.True(Swing(oldMan, 125));
        Assert.True(oldMan.transform.Find("Character").localScale.x < 0f); // faces it
        // He moved left from 3 toward the foe at 0.5, but no further than 2.
        Assert.InRange(oldMan.transform.position.x, 2f, 3f);
    }
}
