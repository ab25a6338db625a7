using UnityEngine;
using EZObjectPools;

// The full-screen sprite that fades the level in (alpha to 0) or out (alpha to 1) over its fade time,
// by the cutscene clock. The scene's own alpha is where it starts: a black sprite fades the level in.
public class ScreenFader : MonoBehaviour
{
    [SerializeField] private float m_FadeTime = 1f;

    private SpriteRenderer m_Sprite;
    private bool m_FadeIn = true;

    void Awake()
    {
        m_Sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        Color color = m_Sprite.color;
        float step = EZObjectPool.getCutsceneDelta() / m_FadeTime;
        color.a = m_FadeIn ? Mathf.Max(0f, color.a - step) : Mathf.Min(1f, color.a + step);
        m_Sprite.color = color;
    }

    private float target()
    {
        return m_FadeIn ? 0f : 1f;
    }

    public void setFadeIn(bool _fadeIn)
    {
        m_FadeIn = _fadeIn;
    }

    public bool isFadeIn()
    {
        return m_FadeIn;
    }

    public bool isDoingFade()
    {
        return m_Sprite.color.a != target();
    }
}
