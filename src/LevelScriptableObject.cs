/*
 * Asset holding one level's settings, its world, track speed and track length, made from the
 * editor's asset menu.
 */
using System;
using CTServiceSDK;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
[CreateAssetMenu(fileName="level_", menuName="Tiny Derby/Level", order=2)]
public class LevelScriptableObject : ScriptableObject {
    public WorldsEnum World;
    public float TrackSpeed;
    public int TrackLength;

    public void OnEnable(){
    }
}
