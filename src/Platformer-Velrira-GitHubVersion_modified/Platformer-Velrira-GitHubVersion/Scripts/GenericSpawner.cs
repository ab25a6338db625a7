using UnityEngine;

public class GenericSpawner : MonoBehaviour {

    // Shared functions so we don't have to check every time if it's of a specific type. //

    public virtual void spawnerSetup(GameObject _player, string enemyName = "Skele1", bool destroyOnSpawn = true) {}

    public virtual bool isSpawning() { return false;}

    public virtual bool overlapPlayer() { return false;}

    public virtual bool isVisible() { return false;}

    // Setting these functions allow us to spawn only when touching the player, and die afterwards.
    // Both are for special enemies that should not persist.
    // Both are a way to properly setup coffin spawners and/or ocean bomb spawners without hardcoding the basic variables.
    public virtual void spawnOnOverlapPlayer(bool _tf)  {}
    public virtual void dieAfterSpawn(bool _tf)         {}
    public virtual void setArenaScript(ArenaFrenzy _arena) {}

}
