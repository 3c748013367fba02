// Replacement for the particleAttractorLinear effect script (stubs/Plugins): keeps the target the barracks
// points it at; the engine stand-in simulates no particles to pull.
using UnityEngine;

public class particleAttractorLinear : MonoBehaviour
{
    public Transform target;
}
