using UnityEngine;

/// <summary>
/// On racer prefabs: the flying animation of a flyer, switched off on the podium.
/// </summary>
public class Flyer : MonoBehaviour
{
}
