using UnityEngine;

/// <summary>
/// On every racer prefab: who the racer is, how far it has run on the track and what the hazards
/// it met do to it.
/// </summary>
public class Racer : MonoBehaviour
{
    private const float K_BOOST_FACTOR = 1.5f;
    private const float K_SLOW_FACTOR = 0.5f;
    private const float K_EFFECT_DURATION = 2f;
    private const float K_KNOCKOUT_DURATION = 1.5f;
    private const float K_GHOST_DURATION = 3f;

    private RacersEnum _name;
    private float _progress;
    private float _effectFactor = 1f;
    private float _effectTimer;
    private float _knockoutTimer;
    private float _ghostTimer;
    private bool _hasCrashed;

    public void Initialize(RacersEnum aName)
    {
        _name = aName;
    }

    public RacersEnum GetName()
    {
        return _name;
    }

    // the good guys are slower than the others: they need the player's hazards to win
    private float GetSpeedFactor()
    {
        switch (_name)
        {
            case RacersEnum.ritsuki: return 0.9f;
            case RacersEnum.fumiki: return 0.85f;
            case RacersEnum.champion: return 1.2f;
            case RacersEnum.ghost: return 1.05f;
            default: return 1f;
        }
    }

    /// <summary>
    /// Runs one frame at aTrackSpeed nodes a second, as the hazard met last allows.
    /// </summary>
    public void Run(float aTrackSpeed)
    {
        _ghostTimer -= Time.deltaTime;
        if (_knockoutTimer > 0f)
        {
            _knockoutTimer -= Time.deltaTime;
            return;
        }

        float lFactor = GetSpeedFactor();
        if (_effectTimer > 0f)
        {
            _effectTimer -= Time.deltaTime;
            lFactor *= _effectFactor;
        }
        _progress += aTrackSpeed * lFactor * Time.deltaTime;
    }

    public void ApplyHazard(TrackNodesEnum aHazard)
    {
        switch (aHazard)
        {
            case TrackNodesEnum.boost:
                _effectFactor = K_BOOST_FACTOR;
                _effectTimer = K_EFFECT_DURATION;
                break;
            case TrackNodesEnum.slow:
                _effectFactor = K_SLOW_FACTOR;
                _effectTimer = K_EFFECT_DURATION;
                break;
            case TrackNodesEnum.knockout:
                _knockoutTimer = K_KNOCKOUT_DURATION;
                _hasCrashed = true;
                break;
            case TrackNodesEnum.ghost:
                _ghostTimer = K_GHOST_DURATION;
                break;
        }
    }

    // a ghost is untouched by hazards
    public bool IsGhost()
    {
        return _ghostTimer > 0f;
    }

    public bool HasCrashed()
    {
        return _hasCrashed;
    }

    public float GetProgress()
    {
        return _progress;
    }

    public void SetProgress(float aProgress)
    {
        _progress = aProgress;
    }

    /// <summary>
    /// The podium pose; the crash dummy shows its crashed pose on the crash podium after a crash.
    /// </summary>
    public void SetSpriteForPodium(RacersEnum aName, CrashDummyStatesEnum aCrashDummyState, bool aIsForCrashPodium)
    {
        string lSpriteName = "podium_" + aName.ToString();
        if (aIsForCrashPodium && aCrashDummyState == CrashDummyStatesEnum.crashed) lSpriteName += "_crashed";
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(lSpriteName);
    }
}
