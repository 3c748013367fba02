// Replacement for the Mecanim Event System (stubs/Plugins): the event type that EventContext in
// 001_Norvelia/src refers to, and the set-up component ManagerInit adds. No animation events are loaded or
// raised: the engine stand-in plays no animation.
using UnityEngine;

public class MecanimEvent
{
}

public class MecanimEventSetupHelper : MonoBehaviour
{
}
