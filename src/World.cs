using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race (object "World" in sceneGame): the level's racers run a track of TrackLength nodes, left
/// to right across the screen, while the player drags hazards from the HazardPanel onto its nodes.
/// </summary>
public class World : MonoBehaviour
{
    // the track, in world units, above the hazard panel
    private const float K_TRACK_LEFT_X = -900f;
    private const float K_TRACK_RIGHT_X = 900f;
    private const float K_TRACK_BOTTOM_Y = -400f;
    private const float K_TRACK_TOP_Y = 400f;
    private const float K_LANE_HEIGHT = 120f;

    private Level _level;
    private TrackNodesEnum[] _trackNodes;
    private GameObject[] _hazardObjects;
    private List<Racer> _racers = new List<Racer>();
    private List<GameObject> _rankedRacers = new List<GameObject>();
    private bool _isRacing;
    private HazardPanel _hazardPanel;
    private GameObject _draggedHazard;

    public void Initialize(Level aLevel)
    {
        _level = aLevel;
        _trackNodes = new TrackNodesEnum[aLevel.TrackLength];
        _hazardObjects = new GameObject[aLevel.TrackLength];

        for (int i = 0; i < aLevel.Racers.Length; i++)
        {
            GameObject lRacerObject = (GameObject)Instantiate(Resources.Load(aLevel.Racers[i].ToString()));
            lRacerObject.transform.position = new Vector2(K_TRACK_LEFT_X, K_TRACK_TOP_Y - (i + 0.5f) * K_LANE_HEIGHT);
            _racers.Add(lRacerObject.GetComponent<Racer>());
            _racers[i].Initialize(aLevel.Racers[i]);
        }

        AudioSource lAudioSource = GetComponent<AudioSource>();
        if (lAudioSource != null) lAudioSource.Play();
        _isRacing = true;
    }

    // called from Main once the scene has faded in
    public void SetUpButtonPanels()
    {
        // The panel adds the lottery's extra hazard to the data it gets, so it gets a copy and the
        // level keeps its own usages for the next race.
        HazardButtonData[] lHazards = new HazardButtonData[_level.Hazards.Length];
        for (int i = 0; i < lHazards.Length; i++)
        {
            lHazards[i] = new HazardButtonData { Type = _level.Hazards[i].Type, Usage = _level.Hazards[i].Usage };
        }

        _hazardPanel = GameObject.Find("HazardPanel").GetComponent<HazardPanel>();
        _hazardPanel.Initialize(lHazards, K_TRACK_BOTTOM_Y);
    }

    private void Update()
    {
        if (!_isRacing) return;

        // leaders run first, so racers finishing on the same frame keep their order
        List<Racer> lRunning = _racers.FindAll(lRacer => !_rankedRacers.Contains(lRacer.gameObject));
        lRunning.Sort((a, b) => b.GetProgress().CompareTo(a.GetProgress()));
        foreach (Racer lRacer in lRunning)
        {
            int lFromNode = Mathf.FloorToInt(lRacer.GetProgress());
            lRacer.Run(_level.TrackSpeed);
            for (int lNode = lFromNode + 1; lNode <= lRacer.GetProgress() && lNode < _trackNodes.Length; lNode++)
            {
                if (_trackNodes[lNode] != TrackNodesEnum.none && !lRacer.IsGhost())
                {
                    ApplyHazard(lRacer, lNode);
                    break;
                }
            }

            if (lRacer.GetProgress() >= _level.TrackLength) _rankedRacers.Add(lRacer.gameObject);
            lRacer.transform.position = new Vector2(GetNodeX(lRacer.GetProgress()), lRacer.transform.position.y);
        }

        if (_rankedRacers.Count == _racers.Count)
        {
            _isRacing = false;
            GameObject.Find("Scripts").GetComponent<Main>().OnRaceEnding();
        }
    }

    // the node is used up by the first racer that reaches it
    private void ApplyHazard(Racer aRacer, int aNode)
    {
        TrackNodesEnum lHazard = _trackNodes[aNode];
        _trackNodes[aNode] = TrackNodesEnum.none;
        Destroy(_hazardObjects[aNode]);
        _hazardObjects[aNode] = null;

        if (lHazard != TrackNodesEnum.swap)
        {
            aRacer.ApplyHazard(lHazard);
            return;
        }

        // swap trades places with the racer just ahead, unless it is a ghost
        Racer lAhead = null;
        foreach (Racer lRacer in _racers)
        {
            if (lRacer.GetProgress() > aRacer.GetProgress() && !_rankedRacers.Contains(lRacer.gameObject) && (lAhead == null || lRacer.GetProgress() < lAhead.GetProgress())) lAhead = lRacer;
        }
        if (lAhead == null || lAhead.IsGhost()) return;
        float lProgress = aRacer.GetProgress();
        aRacer.SetProgress(lAhead.GetProgress());
        lAhead.SetProgress(lProgress);
    }

    private float GetNodeX(float aNode)
    {
        return K_TRACK_LEFT_X + aNode * (K_TRACK_RIGHT_X - K_TRACK_LEFT_X) / _level.TrackLength;
    }

    /// <summary>
    /// The node under the pointer, or -1 off the track.
    /// </summary>
    private int GetNodeUnderPointer()
    {
        Vector3 lPointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (lPointer.x < K_TRACK_LEFT_X || lPointer.x > K_TRACK_RIGHT_X || lPointer.y < K_TRACK_BOTTOM_Y || lPointer.y > K_TRACK_TOP_Y) return -1;
        return Mathf.Min(Mathf.RoundToInt((lPointer.x - K_TRACK_LEFT_X) * _level.TrackLength / (K_TRACK_RIGHT_X - K_TRACK_LEFT_X)), _level.TrackLength - 1);
    }

    #region hazard drag, from HazardButton

    public void OnHazardBeginDrag()
    {
        TrackNodesEnum lHazard = _hazardPanel.GetSelectedHazardType();
        if (lHazard == TrackNodesEnum.none) return;

        _draggedHazard = new GameObject("DraggedHazard", typeof(SpriteRenderer));
        _draggedHazard.GetComponent<SpriteRenderer>().sprite = _hazardPanel.GetHazardFrameSprite(lHazard);
        OnHazardDrag();
    }

    public void OnHazardDrag()
    {
        if (_draggedHazard != null) _draggedHazard.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    // dropped on a free node of the track, the hazard stays there and is spent; node 0 is the start
    // line, which every racer has already passed
    public void OnHazardEndDrag()
    {
        if (_draggedHazard == null) return;

        int lNode = GetNodeUnderPointer();
        if (lNode > 0 && _trackNodes[lNode] == TrackNodesEnum.none && !_hazardPanel.IsPointerOverHazardButton())
        {
            _trackNodes[lNode] = _hazardPanel.GetSelectedHazardType();
            _hazardObjects[lNode] = _draggedHazard;
            _draggedHazard.transform.position = new Vector2(GetNodeX(lNode), _draggedHazard.transform.position.y);
            _hazardPanel.OnSpendHazard();
        }
        else
        {
            Destroy(_draggedHazard);
        }
        _draggedHazard = null;
    }

    #endregion

    public List<GameObject> GetRankedRacers()
    {
        return _rankedRacers;
    }

    public CrashDummyStatesEnum GetCrashDummyState()
    {
        foreach (Racer lRacer in _racers)
        {
            if (lRacer.GetName() == RacersEnum.crashdummy) return lRacer.HasCrashed() ? CrashDummyStatesEnum.crashed : CrashDummyStatesEnum.clean;
        }
        return CrashDummyStatesEnum.nodummy;
    }

    // the back button during the race goes back to the level grid
    public void OnBackButton()
    {
        GameObject.Find("Scripts").GetComponent<Main>().OnLevelSelectionButton();
    }
}
