// Stand-in for the PAParticleField particle plugin (outside code that can't be had): a component holding the field's particle count, force and spin.
using UnityEngine;

public class PAParticleField : MonoBehaviour
{
    public int particleCount;
    public Vector3 force;
    public float spinSpeed;
}
