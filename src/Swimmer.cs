using UnityEngine;

/// <summary>
/// On racer prefabs: the swimming animation of a swimmer, switched off on the podium.
/// </summary>
public class Swimmer : MonoBehaviour
{
}
