// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D), a camera plugin (outside code that can't be had): Move steps its camera toward the average position of its targets.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        const float k_FollowTime = 0.15f;   // Each move closes deltaTime / k_FollowTime of the gap.
        [SerializeField] private List<Transform> m_Targets = new List<Transform>();   // The transforms followed, set by the scene.

        // Moves the camera's x and y toward the average position of the targets, keeping its z.
        public void Move(float deltaTime)
        {
            Vector2 sum = Vector2.zero;
            foreach (Transform target in m_Targets) sum += (Vector2)target.position;
            Vector2 average = sum / m_Targets.Count;
            Vector3 at = transform.position;
            float t = deltaTime / k_FollowTime;
            transform.position = new Vector3(Mathf.Lerp(at.x, average.x, t), Mathf.Lerp(at.y, average.y, t), at.z);
        }
    }
}
