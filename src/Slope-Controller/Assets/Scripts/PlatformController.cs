/*
 * Start turns the waypoint offsets into world points once, from where the object starts. Each
 * Update moves it along the current leg at m_Speed units per second of the object clock, and after
 * the last waypoint it heads back to the first. getLastPos and getCurrPos give the position before
 * and after this frame's move.
 */
using UnityEngine;

/*
 * A moving platform: moves its object between its waypoints (offsets from where it starts) at its speed.
 * Riders standing in its "movingPlatforms" trigger add this frame's move to their own.
 */
public class PlatformController : MonoBehaviour
{
    [SerializeField] private Vector3[] m_LocalWaypoints;
    [SerializeField] private float m_Speed = 2f;

    private Vector3[] globalWaypoints;
    private int fromWaypoint;
    private float percentBetween;
    private Vector3 currPos;
    private Vector3 lastPos;

    void Start()
    {
        globalWaypoints = new Vector3[m_LocalWaypoints.Length];
        for (int i = 0; i < m_LocalWaypoints.Length; i++)
        {
            globalWaypoints[i] = m_LocalWaypoints[i] + transform.position;
        }
        currPos = lastPos = transform.position;
    }

    void Update()
    {
        EZObjectPools.EZObjectPool.UpdateDeltas(Time.deltaTime);
        lastPos = currPos;

        // With fewer than two waypoints the platform stays put, so currPos equals lastPos.
        if (globalWaypoints.Length > 1)
        {
            int toWaypoint = (fromWaypoint + 1) % globalWaypoints.Length;
            float distance = Vector3.Distance(globalWaypoints[fromWaypoint], globalWaypoints[toWaypoint]);
            // Progress is the distance moved divided by the leg's length. At speed 2 on a 4-unit
            // leg it adds 0.5 per second, so the leg takes 2 seconds. The Max keeps two equal
            // waypoints from dividing by zero.
            percentBetween += m_Speed * EZObjectPools.EZObjectPool.getObjDelta() / Mathf.Max(distance, 0.0001f);
            if (percentBetween >= 1f)
            {
                // Any overshoot past 1 is dropped, so each leg starts exactly at its waypoint.
                percentBetween = 0f;
                fromWaypoint = toWaypoint;
                toWaypoint = (fromWaypoint + 1) % globalWaypoints.Length;
            }
            transform.position = globalWaypoints[fromWaypoint] + (globalWaypoints[toWaypoint] - globalWaypoints[fromWaypoint]) * percentBetween;
        }

        currPos = transform.position;
    }

    public Vector3 getCurrPos()
    {
        return currPos;
    }

    public Vector3 getLastPos()
    {
        return lastPos;
    }
}
