/*
 * Snaps the object's world position to a grid of 10^-n units, where n is the decimal-place count,
 * whenever the object has moved since the last snap. Start and Update keep gridSize equal to 10^n,
 * and LateUpdate rounds each axis using it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecimalPositionClamp : MonoBehaviour
{
    [SerializeField] private bool m_UpdateAtStart;
    [SerializeField] private int m_Decimal_Places = 1;

    float lastDP = 1;
    float gridSize = 1;

    Vector3 lastPos = new Vector3(0, 0, 0);
    Vector3 currPos = new Vector3(0, 0, 0);

    private void Start()
    {
        // With the flag off, the starting position is treated as already snapped. With it on,
        // lastPos stays at the origin, so any nonzero start is rounded on the first LateUpdate.
        if (!m_UpdateAtStart)
            lastPos = transform.position;

        lastDP = 1 * m_Decimal_Places;
        gridSize = Mathf.Pow(10, lastDP);
    }

    void Update()
    {
        if (lastDP != 1 * m_Decimal_Places)
        {
            lastDP = 1 * m_Decimal_Places;
            gridSize = Mathf.Pow(10, lastDP);
        }
    }

    void LateUpdate()
    {
        // allows the object to be entirely moved in the editor by the designer, but "compresses" in build by rounding positions
        if (transform.position != lastPos)
        {
            // With 2 places, gridSize is 100, so an x of 1.2345 becomes Round(123.45) / 100 =
            // 1.23.
            currPos.x = Mathf.Round(transform.position.x * gridSize) / gridSize;
            currPos.y = Mathf.Round(transform.position.y * gridSize) / gridSize;
            currPos.z = Mathf.Round(transform.position.z * gridSize) / gridSize;
            transform.position = currPos;
            lastPos = transform.position;
        }
    }

    public void setDecimalPlaces(int newDP)
    {
        // The new count applies after the next Update recomputes gridSize.
        m_Decimal_Places = newDP;
    }

    public int getDecimalPlaces()
    {
        return m_Decimal_Places;
    }

    public float getGridSize()
    {
        return gridSize;
    }
}
