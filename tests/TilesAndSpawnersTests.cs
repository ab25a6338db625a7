using System.Collections.Generic;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using Xunit;

// TileDestruct, ArenaFrenzy with its spawners, RandSpawnTrigger, ExplosionLootSpawner and DifficultyMasterAI in Maddi's level.
public class TilesAndSpawnersTests : MaddiTest
{
    // A spawner as stg1SkeleSpawn reports to its arena: every interval it spawns one from its pool, tells the arena it holds, then forgets it.
    class PeekSpawner : GenericSpawner
    {
        [SerializeField] private float m_Interval = 0.5f;
        private ArenaFrenzy m_Arena;
        private float m_Wait;

        void Update()
        {
            m_Wait += Time.deltaTime;
            if (m_Wait < m_Interval) return;
            m_Wait = 0f;
            if (EZObjectPool.GetSharedPool("Skele1").TryGetNextObject(transform.position, Quaternion.identity) && m_Arena != null)
            {
                m_Arena.haveSpawned();
                m_Arena = null;
            }
        }

        public override void setArenaScript(ArenaFrenzy _arena) { m_Arena = _arena; }
    }

    // A prefab (kept out of the scene) and a shared pool of it.
    static void Pool(string prefab, string pool, int size)
    {
        var p = new GameObject(prefab) { tag = "Enemy" };
        Resources.Add("Test/" + prefab, p);
        EZObjectPool.CreateObjectPool(p, pool, size, false, true, true);
    }

    // A breakable tile as its prefab is laid out: a solid block with one sprite child a stage, named as TileDestruct finds them.
    static TileDestruct Tile(float x, params (string field, object value)[] fields)
    {
        GameObject tile = Level.Make("Tile", x, 0.5f);
        tile.layer = Level.Walls;
        Level.Box(tile, 1f, 1f);
        for (int i = 1; i <= 2; i++) Level.Make("1-2breakable0" + i, 0f, 0f, tile.transform).AddComponent<SpriteRenderer>();
        var td = Level.Add<TileDestruct>(tile, ("m_Regrow", true), ("m_MinRegrowTime", 1f), ("m_MaxRegrowTime", 1f),
            ("m_SpawnOnHit", new List<string> { "blockSmash" }), ("m_SpawnOnDie", new List<string> { "SmallExplode1" }));
        Level.Set(td, fields);
        tile.SetActive(true);
        return td;
    }

    // Which stage sprite shows (0 for none), and whether the block is solid.
    static (int, bool) Shown(TileDestruct tile)
    {
        Transform t = tile.transform;
        int shown = t.GetChild(0).gameObject.activeSelf ? 1 : t.GetChild(1).gameObject.activeSelf ? 2 : 0;
        return (shown, tile.GetComponent<BoxCollider2D>().enabled);
    }

    static ActionGeneric Shows(GameObject obj, bool show)
    {
        var objs = new List<GameObject> { obj };
        return show ? new ActionGeneric { enableObjects = objs } : new ActionGeneric { disableObjects = objs };
    }

    // A zone that fires its InteractionTrigger when Maddi walks into it.
    static InteractionTrigger Zone(float x, params (string field, object value)[] fields)
    {
        GameObject zone = Level.Make("Zone", x, 1f);
        Level.Box(zone, 1f, 2f, true);
        var trigger = Level.Add<InteractionTrigger>(zone, ("m_OnTagsOverlap", new List<string> { "Player" }));
        Level.Set(trigger, fields);
        zone.SetActive(true);
        return trigger;
    }

    [Fact]
    public void SwordSwingsBreakATileStageByStageWithItsEffectsAndActionsAndItRegrows()
    {
        GameObject reward = Level.Make("Reward", 0f, 5f);
        TileDestruct tile = Tile(1.9f, ("m_GenericActionsOnBreak", new List<ActionGeneric> { Shows(reward, true) }),
            ("m_GenericActionsOnGrow", new List<ActionGeneric> { Shows(reward, false) }));
        Host.Step();
        maddi.setWeapon(4);
        Host.Step(5);
        Assert.Equal((1, true), Shown(tile));
        Transform sword = maddi.transform.Find("Character/Sword2");
        void Swing() // the swing's animation reaches the sword into the tile, then back
        {
            Attack();
            sword.localPosition = new Vector3(1.5f, 1f, 0f);
            Host.Step();
            sword.localPosition = new Vector3(0.8f, 1f, 0f);
            Host.Step();
        }
        Swing();
        Assert.Equal((2, true), Shown(tile));
        Assert.Single(Live("blockSmash"));
        Host.Step(30);
        Swing();
        Assert.Equal((0, false), Shown(tile));
        Assert.Equal(2, Live("blockSmash").Length);
        Assert.Single(Live("smallExplode"));
        Assert.True(reward.activeSelf);
        Host.Step(65);
        Assert.Equal((2, true), Shown(tile));
        Assert.True(reward.activeSelf);
        Host.Step(60);
        Assert.Equal((1, true), Shown(tile));
        Assert.False(reward.activeSelf);
    }
}
