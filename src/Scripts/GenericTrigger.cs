using UnityEngine;
using UnityEngine.Events;

// Makes the calls set on its event when a trigger performs it.
public class GenericTrigger : MonoBehaviour
{
    [SerializeField] private UnityEvent m_OnTrigger = new UnityEvent();

    public void PerformTrigger()
    {
        m_OnTrigger.Invoke();
    }
}
