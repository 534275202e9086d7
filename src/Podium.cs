/*
 * Builds the end-of-race podium display and then animates its reward stars into a star counter.
 * Awake finds the scene's placeholder markers, hides them and loads the star and position-tag
 * sprites. SetRacers must then be called once with the ranking. It places the top three, any
 * ritsuki or fumiki finishing outside them, and the optional last-racer and crash-dummy bonus
 * podiums, then lights the matching mini stars. PrepareRacer is shared by every placement step and
 * returns each racer's offset from its marker. ShootStars is called afterwards and walks the mini
 * stars in order, one flight at a time, and finally sends OnStarShootingDone to World.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class Podium : MonoBehaviour
{
    /// <summary>
    /// Seconds that each star flight, its growth and its spin last; all three tweens use it, so
    /// they finish together.
    /// </summary>
    private const float K_SHOOTING_STAR_DURATION    = .3F;
    private const float K_RUNNERS_VERTICAL_OFFSET   = -2F;
    /// <summary>
    /// Ghost runners sit 14 units higher than other runners, which gives +12.
    /// </summary>
    private const float K_GHOST_VERTICAL_OFFSET     = -2F + 14F;
    /// <summary>
    /// Star counter cap: once GetCount reaches it, lit stars no longer fly, but the chain still
    /// runs to its end.
    /// </summary>
    private const int K_MAXIMUM_STAR_POTENTIAL      = 9;
    /// <summary>
    /// Horizontal gap in world units between neighbouring racers in the off-podium row.
    /// </summary>
    private const float K_GOODGUYS_SPACING          = 50F;

    /// <summary>
    /// Full finishing order copied in by SetRacers; index 0 is first place, and the last entry goes
    /// to the last-racer bonus podium when _hasChampion is set.
    /// </summary>
    private List<RacersEnum> _rankedRacersNames             = new List<RacersEnum>();
    private List<GameObject> _winners                       = new List<GameObject>();
    private List<GameObject> _noPodiumGoodGuys              = new List<GameObject>();
    private List<GameObject> _winnersPositionMarkers        = new List<GameObject>();
    /// <summary>
    /// Mini stars in shooting order: three gold, two silver, one bronze, then the optional
    /// last-racer and crash-dummy stars. SetUpMiniStars and ShootStars both rely on this order.
    /// </summary>
    private List<GameObject> _miniStars                     = new List<GameObject>();
    private List<GameObject> _winnersShadows                = new List<GameObject>();
    private GameObject _lastRacer;
    private GameObject _crashedRacer;
    private GameObject _bonusPodiumMarker_Single;
    private GameObject _bonusPodiumMarker_Double1;
    private GameObject _bonusPodiumMarker_Double2;
    private GameObject _bonusRacerMarker_Single;
    private GameObject _bonusRacerMarker_Double1;
    private GameObject _bonusRacerMarker_Double2;
    private GameObject _noPodiumGoodGuysPositionMarker;
    private bool _hasChampion;
    private GameObject _uiLastRacerLabel;
    /// <summary>
    /// nodummy means there is no crash podium; clean lights the crash star and skips the faded
    /// look.
    /// </summary>
    private CrashDummyStatesEnum _crashDummyState;
    /// <summary>
    /// Index of the next mini star for ShootStars. It only grows, so the star sequence runs once
    /// per Podium.
    /// </summary>
    private int _starShootingStep;
    private Sprite _starSpriteOn;
    private Sprite _starSpriteOff;
    /// <summary>
    /// A single reusable sprite object animates every flight; its sprite is null while idle, so it
    /// is invisible.
    /// </summary>
    private GameObject _shootingStar;
    /// <summary>
    /// Localized position-tag sprites indexed by finishing position, so there must be one entry per
    /// ranked position that gets a tag.
    /// </summary>
    private Sprite[] _positionTagSprites;
    private GameObject _lastRacerTag;
    private GameObject _crashedRacerTag;
    private GameObject _lastRacerShadow;
    private GameObject _crashedRacerShadow;
    private AudioSource _audioSource;
    
    void Awake()
    {
        // Get language
        LocalizationScriptableObject aLocalization = GameObject.Find("GameData").GetComponent<GameData>().CurrentLocalization;  

        // Set racers markers
        _winnersPositionMarkers.Add(GameObject.Find("racerMarker_Gold"));
        _winnersPositionMarkers.Add(GameObject.Find("racerMarker_Silver"));
        _winnersPositionMarkers.Add(GameObject.Find("racerMarker_Bronze"));
        // The markers only supply positions, so hiding their renderers keeps them out of the final
        // scene. The order gold, silver, bronze matches ranking indices 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            _winnersPositionMarkers[i].GetComponent<Renderer>().enabled = false;
        }

        _noPodiumGoodGuysPositionMarker = GameObject.Find("racerMarker_NoStarGoodGuys");
        _noPodiumGoodGuysPositionMarker.GetComponent<Renderer>().enabled = false;
        
        // Get bonus markers
        _bonusPodiumMarker_Single = GameObject.Find("bonusPodiumMarker_Single");
        // All six bonus markers are position-only placeholders. SetLastRacer and SetCrashPodium
        // use the single pair when one bonus podium appears and the double pair when both do.
        _bonusPodiumMarker_Single.GetComponent<Renderer>().enabled = false;
        _bonusPodiumMarker_Double1 = GameObject.Find("bonusPodiumMarker_Double1");
        _bonusPodiumMarker_Double1.GetComponent<Renderer>().enabled = false;
        _bonusPodiumMarker_Double2 = GameObject.Find("bonusPodiumMarker_Double2");
        _bonusPodiumMarker_Double2.GetComponent<Renderer>().enabled = false;
        _bonusRacerMarker_Single = GameObject.Find("bonusRacerMarker_Single");
        _bonusRacerMarker_Single.GetComponent<Renderer>().enabled = false;
        _bonusRacerMarker_Double1 = GameObject.Find("bonusRacerMarker_Double1");
        _bonusRacerMarker_Double1.GetComponent<Renderer>().enabled = false;
        _bonusRacerMarker_Double2 = GameObject.Find("bonusRacerMarker_Double2");
        _bonusRacerMarker_Double2.GetComponent<Renderer>().enabled = false;
        
        // Position tags
        _lastRacerTag = GameObject.Find("LastRacerTag");
        // The tags stay hidden until SetLastRacer or SetCrashPodium moves and shows them.
        _lastRacerTag.SetActive(false);
        _crashedRacerTag = GameObject.Find("CrashedRacerTag");
        _crashedRacerTag.SetActive(false);

        // Star shooting
        _starShootingStep = 0;
        // These are kept as references so that a mini star counts as lit only when its renderer
        // holds exactly _starSpriteOn.
        _starSpriteOn = Resources.Load<Sprite>("podiumstar_on");
        _starSpriteOff = Resources.Load<Sprite>("podiumstar_off");

        // Position tags
        _positionTagSprites = Resources.LoadAll<Sprite>(aLocalization.PositionTagsSpriteName);
        
        // Sound effects
        _audioSource = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Entry point after Awake; it needs at least three ranked racers, because the top three are
    /// read by index. The ranking is appended, and the steps run in this order because the bonus
    /// and star steps read _hasChampion and _crashDummyState, which are set first.
    /// </summary>
    public void SetRacers(List<RacersEnum> aRankedRacers, bool aHasChampion, CrashDummyStatesEnum aCrashDummyState)
    {
        for (int i = 0; i < aRankedRacers.Count; i++)
        {
            _rankedRacersNames.Add(aRankedRacers[i]);
        }
        _hasChampion = aHasChampion;
        _crashDummyState = aCrashDummyState;
        
        // Print main podium racers
        SetMainPodiumRacers();
        
        // Print perfect content
        SetNoPodiumGoodGuys();
        
        // Set bonus podiums
        SetBonusPodiums();
        
        // Stars that will shoot fly to the star counter
        SetUpMiniStars();
        // The shooting star is created once, with no sprite, on layerWorldUI at sorting order 2;
        // ShootOneStar gives it a sprite for each flight.
        _shootingStar = (GameObject) GameObject.Instantiate(Resources.Load("MiniStar"));
        _shootingStar.GetComponent<SpriteRenderer>().sprite = null;
        _shootingStar.GetComponent<SpriteRenderer>().sortingLayerName = "layerWorldUI";
        _shootingStar.GetComponent<SpriteRenderer>().sortingOrder = 2;
    }

    /// <summary>
    /// Places ranks 0 to 2 on the gold, silver and bronze markers, each with a ground shadow at the
    /// marker and a tag showing its position.
    /// </summary>
    void SetMainPodiumRacers()
    {
        // Shadow generation
        _winnersShadows.Add(new GameObject("shadow_gold", typeof(SpriteRenderer)));
        _winnersShadows.Add(new GameObject("shadow_silver", typeof(SpriteRenderer)));
        _winnersShadows.Add(new GameObject("shadow_bronze", typeof(SpriteRenderer)));

        // Position racers on their podiums
        for (int i = 0; i < 3; i++)
        {
            // Prefabs are loaded by the enum value's name, so each RacersEnum value needs a
            // resource with the same name.
            _winners.Add((GameObject) GameObject.Instantiate(Resources.Load(_rankedRacersNames[i].ToString())));
            Vector2 aOffset = PrepareRacer(_winners[i], _rankedRacersNames[i]);
            // The racer goes to the marker plus the PrepareRacer offset; e.g. a marker at (100,
            // 50) with an offset of (-4, -2) puts it at (96, 48).
            _winners[i].transform.position = new Vector2(_winnersPositionMarkers[i].transform.position.x + aOffset.x, _winnersPositionMarkers[i].transform.position.y + aOffset.y);
            PodiumFloating aPodiumFloatingScript = _winners[i].gameObject.GetComponent<PodiumFloating>();
            if (aPodiumFloatingScript != null)
            {
                aPodiumFloatingScript.enabled = true;
                // Phases of 0, 90 and 180 degrees keep the three winners bobbing out of step. The
                // base height includes the offset, so bobbing centres on the placed position.
                aPodiumFloatingScript.Initialize(_winnersPositionMarkers[i].transform.position.y + aOffset.y, (i*90f));
            }

            // Shadows
            _winnersShadows[i].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("shadow_racer_gamescene");
            // The shadow sits on the marker itself, without the racer offset.
            _winnersShadows[i].transform.position = _winnersPositionMarkers[i].transform.position;
            _winnersShadows[i].GetComponent<SpriteRenderer>().sortingLayerName = "layerGroundShadows";

            // Position tags
            GameObject aPositionTag = (GameObject) GameObject.Instantiate(Resources.Load("PositionTag"));
            aPositionTag.GetComponent<SpriteRenderer>().sprite = _positionTagSprites[i];
            // The tag is raised above the racer by 160 for runners, 100 for flyers and 0 for any
            // other tag, and is shifted 3 units right of the shadow.
            float aVerticalOffset = 0F;
            if (_winners[i].CompareTag("tagRunner"))
            {
                aVerticalOffset = 160F;
            }
            else if (_winners[i].CompareTag("tagFlyer"))
            {
                aVerticalOffset = 100F;
            }
            aPositionTag.transform.position = new Vector2(_winnersShadows[i].transform.position.x + 3F, _winners[i].transform.position.y + aVerticalOffset);
        }
    }

    /// <summary>
    /// Shows ritsuki and fumiki when they finished off the podium, in a row centred on their own
    /// marker.
    /// </summary>
    void SetNoPodiumGoodGuys()
    {
        List<int> aPositionsInRace = new List<int>();
        List<Vector2> aOffsets = new List<Vector2>();
        for (int i = 0; i < _rankedRacersNames.Count; i++)
        {
            if (_rankedRacersNames[i] == RacersEnum.ritsuki || _rankedRacersNames[i] == RacersEnum.fumiki)
            {
                // An index above 2 skips the podium places. With a champion, the last index is
                // left out because SetLastRacer shows that racer.
                if (i > 2)     // Watch for podium
                {
                    if (_hasChampion == false || i != _rankedRacersNames.Count - 1)  // Watch for champion
                    {
                        // The racer, its offset and its finishing index are added together, so the
                        // three lists stay aligned by index.
                        _noPodiumGoodGuys.Add((GameObject) GameObject.Instantiate(Resources.Load(_rankedRacersNames[i].ToString())));
                        aOffsets.Add(PrepareRacer(_noPodiumGoodGuys[_noPodiumGoodGuys.Count - 1], _rankedRacersNames[i]));
                        aPositionsInRace.Add(i);
                    }
                }
            }
        }
        if (_noPodiumGoodGuys.Count == 0)
        {
            return;     // Nothing to do
        }
        
        // Centres the row on the marker, using the first racer's width for every step. E.g. two
        // racers 80 wide: the first x is marker.x - 0.5 * (80 + 50) = marker.x - 65, and the
        // second is at marker.x + 65.
        float aFirstRacerX = _noPodiumGoodGuysPositionMarker.gameObject.transform.position.x - ((_noPodiumGoodGuys.Count-1) / 2F) * (_noPodiumGoodGuys[0].GetComponent<Renderer>().bounds.size.x + K_GOODGUYS_SPACING);
        for (int i = 0; i < _noPodiumGoodGuys.Count; i++)
        {
            // Position racer
            Vector2 aRacerPosition = new Vector2(aFirstRacerX + i * (_noPodiumGoodGuys[i].GetComponent<Renderer>().bounds.size.x + K_GOODGUYS_SPACING), _noPodiumGoodGuysPositionMarker.gameObject.transform.position.y);
            _noPodiumGoodGuys[i].transform.position = new Vector2(aRacerPosition.x + aOffsets[i].x,  aRacerPosition.y + aOffsets[i].y);

            // Shadow generation
            GameObject aShadow = new GameObject("shadow_lastracer", typeof(SpriteRenderer));
            aShadow.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("shadow_racer_gamescene");
            aShadow.transform.position = aRacerPosition;
            aShadow.GetComponent<SpriteRenderer>().sortingLayerName = "layerGroundShadows";

            // Podium floating
            PodiumFloating aPodiumFloatingScript = _noPodiumGoodGuys[i].gameObject.GetComponent<PodiumFloating>();
            if (aPodiumFloatingScript != null)
            {
                aPodiumFloatingScript.enabled = true;
                // Phases start at 45 degrees and step by 90, between the podium winners' 0, 90 and
                // 180.
                aPodiumFloatingScript.Initialize(aRacerPosition.y + aOffsets[i].y, 45f + (i*90f));   // Start racer at different oscillation angle
            }
            
            // Position tags
            GameObject aPositionTag = (GameObject) GameObject.Instantiate(Resources.Load("PositionTag"));
            // The tag sprite is picked by the stored finishing index, not by the slot in the row.
            aPositionTag.GetComponent<SpriteRenderer>().sprite = _positionTagSprites[aPositionsInRace[i]];
            float aVerticalOffset = 0F;
            if (_noPodiumGoodGuys[i].CompareTag("tagRunner"))
            {
                aVerticalOffset = 160F;
            }
            else if (_noPodiumGoodGuys[i].CompareTag("tagFlyer"))
            {
                aVerticalOffset = 100F;
            }
            aPositionTag.transform.position = new Vector2(aShadow.transform.position.x + 3F, _noPodiumGoodGuys[i].transform.position.y + aVerticalOffset);
        }
    }

    /// <summary>
    /// The last-racer podium needs _hasChampion, and the crash podium needs any dummy state other
    /// than nodummy; either, both or neither may appear.
    /// </summary>
    void SetBonusPodiums()
    {
        // Last racer bonus podium
        if (_hasChampion)
        {
            SetLastRacer(_rankedRacersNames[_rankedRacersNames.Count - 1]);
        }
        
        // Crash dummy bonus podium
        if (_crashDummyState != CrashDummyStatesEnum.nodummy)
        {
            SetCrashPodium();
        }
    }

    void SetLastRacer(RacersEnum aLastRacerName)
    {
        // Position of bonus podium and racer depending on the number of racers
        Vector2 aRacerPosition = _bonusRacerMarker_Single.transform.position;
        Vector2 aPodiumPosition = _bonusPodiumMarker_Single.transform.position;
        // When a crash podium also appears, this racer takes the first double slot and
        // SetCrashPodium takes the second.
        if (_crashDummyState != CrashDummyStatesEnum.nodummy)
        {
            // There are two racers
            aRacerPosition = _bonusRacerMarker_Double1.transform.position;
            aPodiumPosition = _bonusPodiumMarker_Double1.transform.position;
        }

        // Instantiate podium
        GameObject aLastPodium = (GameObject) GameObject.Instantiate(Resources.Load("LastRacerPodium"));
        aLastPodium.transform.position = aPodiumPosition;

        // Instantiate racer
        _lastRacer = (GameObject) GameObject.Instantiate(Resources.Load(aLastRacerName.ToString()));
        Vector2 aOffset = PrepareRacer(_lastRacer, aLastRacerName);
        _lastRacer.transform.position = new Vector2(aRacerPosition.x + aOffset.x,  aRacerPosition.y + aOffset.y);
        
        // Podium floating
        PodiumFloating aPodiumFloatingScript = _lastRacer.gameObject.GetComponent<PodiumFloating>();
        if (aPodiumFloatingScript != null)
        {
            // A phase of 270 degrees keeps this racer out of step with the 0, 90 and 180 of the
            // podium winners.
            aPodiumFloatingScript.Initialize(aRacerPosition.y + aOffset.y, 270f);   // Start racer at different oscillation angle
            aPodiumFloatingScript.enabled = true;
        }

        // Shadows
        _lastRacerShadow = new GameObject("shadow_lastracer", typeof(SpriteRenderer));
        _lastRacerShadow.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("shadow_racer_gamescene");
        _lastRacerShadow.transform.position = aRacerPosition;
        _lastRacerShadow.GetComponent<SpriteRenderer>().sortingLayerName = "layerGroundShadows";

        // Position tag
        float aVerticalOffset = 260F;
        float aHorizontalOffset = 3F;
        // The tag is placed relative to the podium, 260 above and 3 to the right, not relative to
        // the racer.
        _lastRacerTag.transform.position = new Vector2(aPodiumPosition.x + aHorizontalOffset, aPodiumPosition.y + aVerticalOffset);
        _lastRacerTag.SetActive(true);
    }

    void SetCrashPodium()
    {
        // Position of bonus podium and racer depending on the number of racers
        Vector2 aRacerPosition = _bonusRacerMarker_Single.transform.position;
        Vector2 aPodiumPosition = _bonusPodiumMarker_Single.transform.position;
        // Mirrors SetLastRacer: when a last-racer podium is present, the crash dummy uses the
        // second double slot.
        if (_hasChampion)
        {
            // There are two racers
            aRacerPosition = _bonusRacerMarker_Double2.transform.position;
            aPodiumPosition = _bonusPodiumMarker_Double2.transform.position;
        }

        // Instantiate podium
        GameObject aCrashPodium = (GameObject) GameObject.Instantiate(Resources.Load("CrashPodium"));
        aCrashPodium.transform.position = aPodiumPosition;

        // Instantiate racer
        _crashedRacer = (GameObject) GameObject.Instantiate(Resources.Load("crashdummy"));
        // Always loads the crashdummy prefab and passes true as the crash-podium flag to
        // SetSpriteForPodium.
        Vector2 aOffset = PrepareRacer(_crashedRacer, RacersEnum.crashdummy, true);
        _crashedRacer.transform.position = new Vector2(aRacerPosition.x + aOffset.x,  aRacerPosition.y + aOffset.y);
        
        // Alpha and shadow
        if (_crashDummyState != CrashDummyStatesEnum.clean)
        {
            // Any state other than clean fades the racer and its shadow to 40% opacity while
            // keeping their RGB. A clean dummy gets no shadow and is lowered by 10 units instead.
            float aAlpha = 0.4F;
            _crashedRacer.GetComponent<SpriteRenderer>().color = new Color(_crashedRacer.GetComponent<SpriteRenderer>().color.r, _crashedRacer.GetComponent<SpriteRenderer>().color.g, _crashedRacer.GetComponent<SpriteRenderer>().color.b, aAlpha);

            // Shadows
            _crashedRacerShadow = new GameObject("shadow_crashedracer", typeof(SpriteRenderer));
            _crashedRacerShadow.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("shadow_racer_gamescene");
            _crashedRacerShadow.transform.position = aRacerPosition;
            _crashedRacerShadow.GetComponent<SpriteRenderer>().sortingLayerName = "layerGroundShadows";
            _crashedRacerShadow.GetComponent<SpriteRenderer>().color = new Color(_crashedRacerShadow.GetComponent<SpriteRenderer>().color.r, _crashedRacerShadow.GetComponent<SpriteRenderer>().color.g, _crashedRacerShadow.GetComponent<SpriteRenderer>().color.b, aAlpha);
        } else {
            _crashedRacer.transform.position = new Vector2(_crashedRacer.transform.position.x,  _crashedRacer.transform.position.y -10);
        }

        // Position tag
        float aVerticalOffset = 260F;
        float aHorizontalOffset = 3F;
        _crashedRacerTag.transform.position = new Vector2(aPodiumPosition.x + aHorizontalOffset, aPodiumPosition.y + aVerticalOffset);
        _crashedRacerTag.SetActive(true);
    }

    /// <summary>
    /// Freezes a spawned racer for display and returns its offset from a marker. Vertical offset is
    /// -2 for runners, 12 for the ghost, half the BoxCollider2D height for flyers and swimmers, and
    /// -2 for any other tag. Horizontal offset cancels the collider's x offset (e.g. offset 6 gives
    /// -6), so the collider centre lands on the marker. Needs Racer and BoxCollider2D, plus the
    /// Runner, Flyer or Swimmer that matches the tag.
    /// </summary>
    private Vector2 PrepareRacer(GameObject aRacer, RacersEnum aName, bool aIsForCrashPodium = false)
    {
        // Set racer sprite
        aRacer.GetComponent<Racer>().SetSpriteForPodium(aName, _crashDummyState, aIsForCrashPodium);
        
        // Deactivate Particuliarity
        if (aRacer.GetComponent<Woodpecker>() != null)
        {
            aRacer.GetComponent<Woodpecker>().enabled = false;
        }

        // Stop and set up running legs
        float aVerticalOffset = K_RUNNERS_VERTICAL_OFFSET;
        if (aRacer.CompareTag("tagRunner"))
        {
            if (aName == RacersEnum.ghost)
            {
                aVerticalOffset = K_GHOST_VERTICAL_OFFSET;
            }
            aRacer.GetComponent<Runner>().enabled = false;   // No running
        }
        else if (aRacer.CompareTag("tagFlyer"))
        {
            // Center on box collider, since flying racers don't have legs
            aRacer.GetComponent<Flyer>().enabled = false;   // No flying animation
            // E.g. a collider 60 tall gives +30.
            aVerticalOffset = aRacer.GetComponent<BoxCollider2D>().size.y/2F;
        }
        else if (aRacer.CompareTag("tagSwimmer"))
        {
            // Center on box collider, since swimming racers don't have legs
            aRacer.GetComponent<Swimmer>().enabled = false;   // No swimming animation
            aVerticalOffset = aRacer.GetComponent<BoxCollider2D>().size.y / 2F;
        }
        
        // Always center in the middle of the collider
        float aHorizontalOffset = -aRacer.GetComponent<BoxCollider2D>().offset.x;

        return new Vector2(aHorizontalOffset, aVerticalOffset);
    }
    
    /// <summary>
    /// Gathers the scene's mini stars in shooting order and lights each group whose racer is
    /// ritsuki or fumiki; any other racer gets the off sprite.
    /// </summary>
    void SetUpMiniStars()
    {
        _miniStars.Add(GameObject.Find("MiniStarGold1"));
        _miniStars.Add(GameObject.Find("MiniStarGold2"));
        _miniStars.Add(GameObject.Find("MiniStarGold3"));
        _miniStars.Add(GameObject.Find("MiniStarSilver1"));
        _miniStars.Add(GameObject.Find("MiniStarSilver2"));
        _miniStars.Add(GameObject.Find("MiniStarBronze"));
        // Optional stars are appended only when their podium exists, so the crash star is index 6
        // without a champion and 7 with one.
        if (_hasChampion)
        {
            _miniStars.Add(GameObject.Find("MiniStarLast"));
        }
        if (_crashDummyState != CrashDummyStatesEnum.nodummy)
        {
            _miniStars.Add(GameObject.Find("MiniStarCrash"));
        }
        
        Sprite aImageToUse;
        // Gold
        if (_rankedRacersNames[0] == RacersEnum.ritsuki || _rankedRacersNames[0] == RacersEnum.fumiki)
        {
            aImageToUse = _starSpriteOn;
        }
        else
        {
            aImageToUse = _starSpriteOff;
        }
        // Gold is worth three stars, silver two and bronze one.
        _miniStars[0].GetComponent<SpriteRenderer>().sprite = aImageToUse;
        _miniStars[1].GetComponent<SpriteRenderer>().sprite = aImageToUse;
        _miniStars[2].GetComponent<SpriteRenderer>().sprite = aImageToUse;
        
        // Silver
        if (_rankedRacersNames[1] == RacersEnum.ritsuki || _rankedRacersNames[1] == RacersEnum.fumiki)
        {
            aImageToUse = _starSpriteOn;
        }
        else
        {
            aImageToUse = _starSpriteOff;
        }
        _miniStars[3].GetComponent<SpriteRenderer>().sprite = aImageToUse;
        _miniStars[4].GetComponent<SpriteRenderer>().sprite = aImageToUse;
        
        // Bronze
        if (_rankedRacersNames[2] == RacersEnum.ritsuki || _rankedRacersNames[2] == RacersEnum.fumiki)
        {
            aImageToUse = _starSpriteOn;
        }
        else
        {
            aImageToUse = _starSpriteOff;
        }
        _miniStars[5].GetComponent<SpriteRenderer>().sprite = aImageToUse;
        
        // Last
        if (_hasChampion && _rankedRacersNames[_rankedRacersNames.Count - 1] == RacersEnum.champion) // Last is the champion - Else, the star is off because the racer is not Ritsuki or Fumiki
        {
            // The last star is lit only when the last racer is RacersEnum.champion; otherwise its
            // sprite is left as the scene set it.
            _miniStars[6].GetComponent<SpriteRenderer>().sprite = _starSpriteOn;
        }
        
        // Crash dummy
        if (_crashDummyState != CrashDummyStatesEnum.nodummy && _crashDummyState == CrashDummyStatesEnum.clean)
        {
            // The crash star's index depends on whether the last-racer star was appended before
            // it.
            int aIndex = 6;
            if (_hasChampion)
            {
                aIndex = 7;
            }
            _miniStars[aIndex].GetComponent<SpriteRenderer>().sprite = _starSpriteOn;
        }
    }

    /// <summary>
    /// Advances one star per call. An unlit star (or any star once the counter is full) recurses
    /// straight to the next, and a lit one resumes through TimeoutShootingStar, so the chain ends
    /// with a single OnStarShootingDone.
    /// </summary>
    public void ShootStars(GameObject aStarCounter)
    {
        // Animation has ended
        if (_starShootingStep >= _miniStars.Count)
        {
            GameObject.Find("World").SendMessage("OnStarShootingDone");
            return;
        }

        // The step advances before the star is shot, so the next ShootStars call, from recursion
        // or from the completion callback, picks the following star.
        GameObject aCurrentStarFlying = _miniStars[_starShootingStep];
        _starShootingStep++;
        
        // Only ON stars can fly
        if (aCurrentStarFlying.GetComponent<SpriteRenderer>().sprite == _starSpriteOn)
        {
            // Lit stars start a tweened flight, and the chain resumes only when that flight
            // completes.
            ShootOneStar(aStarCounter, aCurrentStarFlying.transform.position.x, aCurrentStarFlying.transform.position.y);
        }
        else
        {
            // Skip star turned off
            ShootStars(aStarCounter);
        }
    }

    void ShootOneStar(GameObject aStarCounter, float aStartX, float aStartY)
    {
        // When the counter is full this skips the flight and goes on to the next star, so the
        // chain still ends with OnStarShootingDone.
        if (aStarCounter.GetComponent<StarCounter>().GetCount() >= K_MAXIMUM_STAR_POTENTIAL)  // Star counter is already full, dont display anything new
        {
            ShootStars(aStarCounter);
            return;
        }
        
        // Prepare the shooting star for the animation
        _shootingStar.transform.position = new Vector2(aStartX, aStartY);
        _shootingStar.GetComponent<SpriteRenderer>().sprite = _starSpriteOn;
        // The star grows to 2.39 times its size and spins one full turn about z while it moves,
        // all over the same 0.3 s.
        LeanTween.scale(_shootingStar, new Vector3(2.39F, 2.39F), K_SHOOTING_STAR_DURATION);
        LeanTween.rotateAround(_shootingStar, new Vector3(0,0,1), 360, K_SHOOTING_STAR_DURATION);

        // Launch animation
        Vector2 aTarget = new Vector2(aStarCounter.GetComponent<StarCounter>().GetFirstEmptyStar().transform.position.x, aStarCounter.GetComponent<StarCounter>().GetFirstEmptyStar().transform.position.y);
        // The target is the counter's first empty star, read at launch. The counter is passed
        // through LeanTween to TimeoutShootingStar.
        LeanTween.move(_shootingStar, aTarget, K_SHOOTING_STAR_DURATION).setOnComplete(TimeoutShootingStar).setOnCompleteParam(aStarCounter);
    }

    /// <summary>
    /// Runs when a flight lands: it plays the sound, counts the star, resets the shooting star for
    /// reuse, then continues the chain.
    /// </summary>
    private void TimeoutShootingStar(object aStarCounter)
    {
        _audioSource.Play();

        // Update the count
        GameObject aStarCounterObject = (GameObject) aStarCounter;
        aStarCounterObject.GetComponent<StarCounter>().Add(1);
        
        // Hide the star
        _shootingStar.transform.localScale = new Vector3(1,1,1);
        // A null sprite hides the star between flights without deactivating the object.
        _shootingStar.GetComponent<SpriteRenderer>().sprite = null;

        // Next star
        ShootStars(aStarCounterObject);
    }
}
