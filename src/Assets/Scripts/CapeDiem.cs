using UnityEngine;

/*
 * Maddi's cape (Character/MaddiCape01): keeps its sprite sorted against her armour.
 */
public class CapeDiem : MonoBehaviour
{
    private SpriteRenderer m_Sprite;

    void Awake()
    {
        m_Sprite = GetComponent<SpriteRenderer>();
    }

    public void setNewSortOrder(int order)
    {
        m_Sprite.sortingOrder = order;
    }

    public void setNewSortLayer(string layer)
    {
        m_Sprite.sortingLayerName = layer;
    }
}
