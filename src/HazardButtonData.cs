using System;

/// <summary>How many hazards of one type a level hands to the hazard panel.</summary>
[Serializable]
public class HazardButtonData
{
    public TrackNodesEnum Type;
    public int Usage;
}
