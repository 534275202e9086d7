using System;
using UnityEngine;

/// <summary>
/// One level asset (Resources/levels): the track settings of LevelScriptableObject plus the level's
/// place in its world, its racers and hazards, and the best star rating won on it so far.
/// </summary>
[Serializable]
public class Level : LevelScriptableObject {
    public int Number;
    public LevelStylesEnum Style;
    public TutorialsEnum Tutorial;
    public int StarPotential;
    public RacersEnum[] Racers;
    public HazardButtonData[] Hazards;
    private int _starRating;

    public WorldsEnum GetWorld() {
        return World;
    }

    public int GetNumber() {
        return Number;
    }

    public LevelStylesEnum GetStyle() {
        return Style;
    }

    public TutorialsEnum GetTutorial() {
        return Tutorial;
    }

    public int GetStarPotential() {
        return StarPotential;
    }

    public int GetStarRating() {
        return _starRating;
    }

    /// <summary>
    /// Keeps aStars only when it beats the best rating so far; returns whether it did.
    /// </summary>
    public bool CheckAndSetBestScore(int aStars) {
        if (aStars <= _starRating) return false;
        _starRating = aStars;
        return true;
    }
}
