using System;

/// <summary>
/// The worlds in play order; their numbers index sprites and names elsewhere, so the order stays.
/// </summary>
public enum WorldsEnum { stadium, city, forest, mines, none }

/// <summary>Racer prefabs in Resources are named after these values.</summary>
public enum RacersEnum { ritsuki, fumiki, champion, crashdummy, ghost }

public enum CrashDummyStatesEnum { nodummy, clean, crashed }

public enum TrackNodesEnum { none, boost, slow, knockout, swap, ghost }

/// <summary>Each value but none is also a scene: "scene" + its name.</summary>
public enum TutorialsEnum
{
    none,
    Tutorial_HowToPlay,
    Tutorial_Hazard_Knockout,
    Tutorial_Character_Champion,
    Tutorial_Hazard_Swap,
    Tutorial_Flyers,
    Tutorial_Hazard_Ghost,
    Tutorial_Obstacles,
    Tutorial_Night,
    Tutorial_Character_Twin,
    Tutorial_Character_Blocker,
    Tutorial_Character_Ghost,
    Tutorial_Character_Woodpecker,
    Tutorial_TurboRace,
    Tutorial_Character_CrashDummy,
    Tutorial_Character_Mirror
}

public enum LevelStylesEnum { normal, turbo }

public enum EpisodeAvailabilityEnum { locked, unlocked, purchase }

public enum EpisodeAcquisitionTypeEnum { unlocked, purchase }

public enum LocalizationsEnum { english, french, italian, german, spanish, chinese }

/// <summary>The bonus stars won on the podium.</summary>
[Flags]
public enum EndRaceAchievementFlags { none = 0, lastRacer = 1, crashDummy = 2 }

public static class GlobalEnums
{
    /// <summary>The names of the playable worlds, indexed by WorldsEnum.</summary>
    public static readonly string[] ValidWorldsEnumStrings = { "stadium", "city", "forest", "mines" };
}
