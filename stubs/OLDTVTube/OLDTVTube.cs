// Stand-in for the OLDTVTube image effect plugin (outside code that can't be had): a behaviour whose enabled switches the effect.
using UnityEngine;

public class OLDTVTube : MonoBehaviour
{
}
