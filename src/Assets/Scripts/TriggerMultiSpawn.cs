/*
 * Spawns pooled objects from named shared pools whenever m_TriggerSpawn is set, either in the
 * inspector or through Trigger(). On the first Update it resolves every pool name once through
 * EZObjectPool.GetSharedPool; an empty list or any unknown name leaves validResource false, and
 * then no spawn ever runs. Each pass picks pools, either a random number drawn with replacement or
 * every pool once. For each picked pool it requests one object at each active spawn point,
 * optionally giving each object the same velocity. It then clears the flag and sets wasTriggered,
 * which blocks later passes when m_TriggerOnce is set, until a reset or re-enable.
 */
using UnityEngine;
using System.Collections.Generic;
using EZObjectPools;

public class TriggerMultiSpawn : MonoBehaviour {

	[SerializeField] private bool m_TriggerSpawn;
	[SerializeField] private bool m_ResetTrigger;
	[SerializeField] private bool m_TriggerOnce = true;
	[SerializeField] private bool m_SpawnRandomly = true;
	[SerializeField] private bool m_SpawnAtSelf = true;
	[SerializeField] private bool m_AddRigidbodyVel;
	[SerializeField] private bool m_FlipXDir;
	[SerializeField] private bool m_FlipYDir;
	[SerializeField] private bool m_RandomizeVel;
	[SerializeField] private bool m_RandomizeFlipX;
	[SerializeField] private bool m_PlaySound;
	[SerializeField] private string m_SoundToPlay;
	[SerializeField] private bool m_PlayMusic;
	[SerializeField] private string m_MusicToPlay;
	[SerializeField] private List <string> m_SpawnFromSharedPools;
	[SerializeField] private int m_MinimumSpawn;
	[SerializeField] private int m_MaximumSpawn;
	[SerializeField] private GameObject m_SpawnAtOther;
	[SerializeField] private List <GameObject> m_SpawnAtMulti = new List <GameObject>();
	[SerializeField] private Vector3 m_SpawnOffset = new Vector3 (0, 0, 0);
	[SerializeField] private Vector3 m_RandomOffset = new Vector3 (0, 0, 0);
	[SerializeField] private Vector2 m_Vel = new Vector2 (0, 0);

	private bool validResource = true;
	private List<EZObjectPool> m_Pools = new List<EZObjectPool> ();
	private bool wasTriggered;
	private bool gotPools;

	/// <summary>
	/// Clearing wasTriggered on every enable lets a trigger-once spawner fire again after its
	/// GameObject is reactivated.
	/// </summary>
	void OnEnable()
	{ //okay, this is kind of a patch over some other problems...
		wasTriggered = false;
	}

	void Start()
	{
		gotPools = false;
	}

	void Update () 
	{
		//awkward manual checking to make sure that the generic is not null before using it, as it will not equate to null on its own
		if (!gotPools) 
		{
			// This runs only once, because gotPools is set below whatever the outcome, so a pool
			// that is missing at that moment is never looked up again.
			if (m_SpawnFromSharedPools.Count > 0) 
			{
				foreach (string poolName in m_SpawnFromSharedPools) 
				{
					EZObjectPool pool = EZObjectPool.GetSharedPool (poolName);
					if (pool != null) 
					{
						m_Pools.Add(pool);
					} else 
					{
						Debug.Log ("ERROR: No existing pool found for " + poolName);
						validResource = false;
					}
				}
			} else 
			{
				Debug.Log ("ERROR: No pool names entered! Object: " + transform.name);
				validResource = false;
			}
			gotPools = true;
		}
		if (validResource && gotPools) //awkward manual equation to alleviate some generic issues - may not be necessary legacy code
		{
			// A reset drops any pending spawn in the same frame, because it is checked before
			// m_TriggerSpawn.
			if (m_ResetTrigger) 
			{
				m_TriggerSpawn = false;
				wasTriggered = false;
				m_ResetTrigger = false;
			}
			if (m_TriggerSpawn) 
			{
				if (!m_TriggerOnce || !wasTriggered) 
				{
					GameObject spawnObj = null;
					Rigidbody2D objRB = null;

					Vector2 randVel = m_Vel; //used to fix not randomizing if not flipping on the x

					// Random.Range(0, x) keeps the sign of x, so m_Vel (4, -2) yields x in [0, 4]
					// and y in [-2, 0] before any flip.
					if (m_RandomizeVel) 
					{
						randVel.x = Random.Range (0f, randVel.x);
						randVel.y = Random.Range (0f, randVel.y);
					}
					if (m_RandomizeFlipX) 
					{
						// The integer range is 0 to 99, and only 31 to 79 flip, which is about 49
						// percent of passes; the draw also overwrites the serialized m_FlipXDir.
						int tempRand = Random.Range (0, 100);
						if (tempRand > 30 && tempRand < 80) 
						{
							m_FlipXDir = true;
						} else 
						{
							m_FlipXDir = false;
						}
					}

					if (m_FlipXDir) 
					{
						randVel.x *= -1f;
					}

					if (m_FlipYDir) 
					{
						randVel.y *= -1f;
					}

					List<EZObjectPool> willSpawn = new List<EZObjectPool> ();

					if (m_SpawnRandomly && m_Pools.Count > 0) 
					{
						// With min 2 and max 4 the amount is 2, 3 or 4; zero or less spawns
						// nothing, and one pool can be picked more than once.
						int amount = Random.Range (m_MinimumSpawn, m_MaximumSpawn + 1); //+1, since the int range leaves out its max
						if (amount > 0) 
						{
							for (int a = 0; a < amount; a++) 
							{
								willSpawn.Add(m_Pools [Random.Range (0, m_Pools.Count)]);
							}
						}
					} else 
					{
						// This shares m_Pools itself, so each pool spawns exactly once per spawn
						// point.
						willSpawn = m_Pools;
					}
					if (willSpawn.Count > 0) 
					{
						// The requests multiply: 3 picked pools with self plus two active multi
						// targets give 9 requests, and the null check skips velocity whenever no
						// object comes back.
						foreach (EZObjectPool e in willSpawn) 
						{
							if (m_SpawnAtSelf) 
							{
								e.TryGetNextObject (transform.position + m_SpawnOffset + randomizeOffset (m_RandomOffset), Quaternion.identity, out spawnObj);

								if (m_AddRigidbodyVel && spawnObj != null) 
								{
									objRB = spawnObj.GetComponent<Rigidbody2D> ();
									if (objRB != null) 
									{
										objRB.velocity = randVel;
									}
								}
							}
							if (m_SpawnAtOther != null && m_SpawnAtOther.activeInHierarchy) 
							{
								e.TryGetNextObject (m_SpawnAtOther.transform.position + m_SpawnOffset + randomizeOffset (m_RandomOffset), Quaternion.identity, out spawnObj);

								if (m_AddRigidbodyVel && spawnObj != null) 
								{
									objRB = spawnObj.GetComponent<Rigidbody2D> ();
									if (objRB != null) 
									{
										objRB.velocity = randVel;
									}
								}
							}
							if (m_SpawnAtMulti.Count > 0) 
							{
								foreach (GameObject g in m_SpawnAtMulti) 
								{
									if (g.activeInHierarchy) 
									{
										e.TryGetNextObject (g.transform.position + m_SpawnOffset + randomizeOffset (m_RandomOffset), Quaternion.identity, out spawnObj);

										if (m_AddRigidbodyVel && spawnObj != null) 
										{
											objRB = spawnObj.GetComponent<Rigidbody2D> ();
											if (objRB != null) 
											{
												objRB.velocity = randVel;
											}
										}
									}
								}
							}
						}
					}
					// Sound and music fire once per pass, even if no object spawned.
					if(m_PlaySound)
					{
						AppMaster.OnNamedAudioEvent (m_SoundToPlay, "SOUND");
					}
					if(m_PlayMusic)
					{
						AppMaster.OnNamedAudioEvent (m_MusicToPlay, "MUSIC");
					}
					wasTriggered = true;
					m_TriggerSpawn = false;
				}
			}
		}
	}

	/// <summary>
	/// Each axis is uniform in [-|max|, |max|]; (1, 0, 0) gives x in [-1, 1] with y and z at 0, and
	/// a zero vector returns zero without drawing.
	/// </summary>
	Vector3 randomizeOffset(Vector3 maxVals)
	{
		Vector3 tempEnd = new Vector3 (0, 0, 0);
		if (maxVals != Vector3.zero) //if not all zeros
		{
			Vector3 tempVect = new Vector3 (Mathf.Abs (maxVals.x),
				               Mathf.Abs (maxVals.y),
				               Mathf.Abs (maxVals.z));
			tempEnd.x = Random.Range (-1f * tempVect.x, tempVect.x);
			tempEnd.y = Random.Range (-1f * tempVect.y, tempVect.y);
			tempEnd.z = Random.Range (-1f * tempVect.z, tempVect.z);

		}
		return tempEnd;
	}

	/// <summary>
	/// A call with no argument binds to this overload, which sets the flag even when Update will
	/// still refuse a trigger-once repeat.
	/// </summary>
	public void Trigger() { //this is to be called from outside
		m_TriggerSpawn = true;
	}
	/// <summary>
	/// Passing true clears wasTriggered so Update runs once more despite m_TriggerOnce.
	/// </summary>
	public void Trigger(bool ignoreTriggerOnce = false) { //alternative - may want to trigger more than once without overriding the inspector
		if (ignoreTriggerOnce || !wasTriggered || !m_TriggerOnce) {
			m_TriggerSpawn = true;
			if (ignoreTriggerOnce) {
				wasTriggered = false; //so Update spawns again, even if it triggers once
			}
		}
	}

	/// <summary>
	/// Unity also calls a method named Reset in the editor when the component is added or reset.
	/// </summary>
	public void Reset()
	{
		m_TriggerSpawn = false;
		wasTriggered = false;
		m_ResetTrigger = false;
	}

	public bool HasTriggered()
	{
		return wasTriggered;
	}
}
