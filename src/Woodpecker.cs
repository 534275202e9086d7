using UnityEngine;

/// <summary>
/// On racer prefabs: the woodpecker's pecking, its particularity, switched off on the podium.
/// </summary>
public class Woodpecker : MonoBehaviour
{
}
