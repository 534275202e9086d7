/*
 * Forwards a tap as an OnRaceButton message to Main on Scripts.
 */
using UnityEngine;

public class RaceButton : MonoBehaviour 
{
	public void OnTap()
    {
        GameObject.Find("Scripts").GetComponent<Main>().SendMessage("OnRaceButton");
    }
}
