using UnityEngine;

/// <summary>
/// On racer prefabs: the running legs of a runner, switched off on the podium.
/// </summary>
public class Runner : MonoBehaviour
{
}
