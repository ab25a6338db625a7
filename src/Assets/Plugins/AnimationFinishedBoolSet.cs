/*
 * Copies its own flag into the sibling Animator's "AnimFinished" bool each frame while active, and
 * exposes the flag through isFinished.
 */
using UnityEngine;

public class AnimationFinishedBoolSet : MonoBehaviour {

    [SerializeField] private bool m_AnimFinished;
    [SerializeField] private Animator m_Anim;
    [SerializeField] private bool m_Active = true;

    // Use this for initialization
    private void Start() {
        // Replaces any Animator assigned in the inspector with the one on this object.
        m_Anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    private void Update() {
        if (m_Active && m_Anim != null) {
            m_Anim.SetBool("AnimFinished", m_AnimFinished);
        }
    }

    public bool isFinished() {
        return m_AnimFinished;
    }
}
