using UnityEngine;

// A trigger zone that sends its named event to AppMaster once, when the player enters it; Reset re-arms it.
public class NotifyAppMaster : MonoBehaviour
{
    [SerializeField] private string m_EventName;
    [SerializeField] private string m_EventKind = "SOUND";

    private bool m_Notified;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && !m_Notified)
        {
            m_Notified = true;
            AppMaster.OnNamedAudioEvent(m_EventName, m_EventKind);
        }
    }

    public void Reset()
    {
        m_Notified = false;
    }
}
