// The start: plays Unity's part for the game's boot objects, then runs frames. Each line read from
// standard input presses Escape for one frame; the end of input, or the game quitting, ends the run.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

bool quit = false;
Application.quitting += () => quit = true;

new GameObject("GameData").AddComponent<GameData>();
GameObject scripts = new GameObject("Scripts");
GameObject musicPlayer = new GameObject("MusicPlayer");
musicPlayer.transform.SetParent(scripts.transform);
AudioSource music = musicPlayer.AddComponent<AudioSource>();
music.clip = AudioClip.Create("music", 44100 * 120, 2, 44100, false);
music.loop = true;
scripts.AddComponent<Main>();

void RunFrames(int aCount)
{
    for (int i = 0; i < aCount && !quit; i++) Host.RunFrame();
    Console.WriteLine(quit ? "The game quit." : "Scene: " + SceneManager.GetActiveScene().name + ", music playing: " + music.isPlaying);
}

RunFrames(2);
while (!quit && Console.ReadLine() != null)
{
    Host.SetKey(KeyCode.Escape, true);
    RunFrames(1);
    Host.SetKey(KeyCode.Escape, false);
}
