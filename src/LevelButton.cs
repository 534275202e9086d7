/*
 * Shows one level in the level selector as hidden, locked or available. Awake caches the audio
 * source, the clip length and the named children. Initialize, which needs them, derives the state
 * from star counts and sets the sprite, colors, child visibility and whether the Button works. A
 * tap on an available button plays the sound, and a coroutine waits the clip's length before
 * sending OnButtonTap with the level to the parent object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class LevelButton : MonoBehaviour {
    public enum State {
        HIDDEN,
        LOCKED,
        AVAILABLE
    }
    
    public const float K_DISABLED_TRANSPARENCY_LEVEL = 0.3f;
    
	
    private Level _level;
    private State _state;
    private GameObject _numberTextObject;
    private GameObject _starCounterObject;
	private GameObject _unlockRequirementsObject;
	private GameObject _tutorialMarkerObject;
	private Sprite _unlockedSprite;
    private Sprite _lockedSprite;
    /// <summary>
    /// Non-null while the tap coroutine runs; OnTap uses it to ignore repeated taps.
    /// </summary>
    private Coroutine _coroutine;
    
    private AudioSource _audioSource;
    private float _clipLengthSec;

	private void Awake() {
        _audioSource = GetComponent<AudioSource>();
        _clipLengthSec = _audioSource.clip.length;
		

		foreach (Transform child in gameObject.transform) {
			if (child.name == "Number") {
				_numberTextObject = child.gameObject;
			}
			if (child.name == "StarCounter") {
				_starCounterObject = child.gameObject;
			}
			if (child.name == "UnlockRequirements") {
				_unlockRequirementsObject = child.gameObject;
			}
			if (child.name == "TutorialMarker") {
				_tutorialMarkerObject = child.gameObject;
			}
		}
	}
    
	public void Initialize(string aNumber, int aRequiredStars, int aTotalStars, Level aLevel, Sprite aUnlockedSprite, Sprite aLockedSprite) {
        // A required and total of -1 each, as LevelSelector passes for levels after the first
        // unplayed one, sum to -2 and mean hidden. Otherwise the level is locked while the total
        // is below the required count: 9 of 12 stars locks it, and 12 makes it available.
        _state =  aTotalStars + aRequiredStars == -2 ? State.HIDDEN : (aTotalStars < aRequiredStars ? State.LOCKED : State.AVAILABLE);
        _level = aLevel;
		_unlockedSprite = aUnlockedSprite;
        _lockedSprite = aLockedSprite;
		
        _numberTextObject.GetComponent<Text>().text = aNumber;
        _starCounterObject.SetActive(_state == State.AVAILABLE);
        _unlockRequirementsObject.SetActive(_state == State.LOCKED);
		// The marker is only ever hidden here, never shown, so a level with a tutorial keeps
		// whatever active state the marker already has.
		if (_level.GetTutorial() == TutorialsEnum.none) {
			_tutorialMarkerObject.SetActive(false);
		}
		

        switch (_state) {
            case State.LOCKED:
                GetComponent<Image>().sprite = _lockedSprite;
                _numberTextObject.SetActive(false);
			if (_level.GetStyle() != LevelStylesEnum.turbo) {
				// Locked and hidden tiles tint the marker grey, darker for turbo style; color
				// components are divided by 256.
				_tutorialMarkerObject.GetComponent<Image>().color = new Color(194f/256f,184f/256f,175f/256f);
			} else { 
				_tutorialMarkerObject.GetComponent<Image>().color = new Color(160f/256f,152f/256f,145f/256f);
			}
				
                _unlockRequirementsObject.GetComponent<LevelButtonUnlockRequirements>().SetValue(aRequiredStars);
            
                // Locked and hidden buttons have their Button component disabled. OnTap also
                // checks the state, so a tap that arrives another way does nothing.
                GetComponent<Button>().enabled = false;
                break;
            case State.AVAILABLE:
                _starCounterObject.GetComponent<LevelButtonStarCounter>().SetStars(_level.GetStarPotential(), _level.GetStarRating(), _level.GetWorld(), false, _level.GetStyle());
                GetComponent<Image>().sprite = _unlockedSprite;
                _numberTextObject.SetActive(true); 
			if (_level.GetStyle() != LevelStylesEnum.turbo) {
				_numberTextObject.GetComponent<Text>().color = Color.white;
				_tutorialMarkerObject.GetComponent<Image>().color = Color.white;
			} else { 
				_numberTextObject.GetComponent<Text>().color = new Color(59f/256f,56f/256f,53f/256f);
				_tutorialMarkerObject.GetComponent<Image>().color = new Color(59f/256f,56f/256f,53f/256f);
			}
			
                GetComponent<Button>().enabled = true;
                break;
            case State.HIDDEN:
                GetComponent<Image>().sprite = _lockedSprite;
                _numberTextObject.SetActive(false);
				if (_level.GetStyle() != LevelStylesEnum.turbo) {
					_tutorialMarkerObject.GetComponent<Image>().color = new Color(194f/256f,184f/256f,175f/256f);
				} else { 
					_tutorialMarkerObject.GetComponent<Image>().color = new Color(160f/256f,152f/256f,145f/256f);
				}
                GetComponent<Button>().enabled = false;
                break;
        }
    }

    public void OnTap() {
        if (_state == State.AVAILABLE && _coroutine == null) {
            _audioSource.Play();
            _coroutine = StartCoroutine("WaitForEndOfSoundAndSendTapMessage");
        }
    }
    
    /// <summary>
    /// Adds up frame time until the clip length has passed, yielding once per frame. It then clears
    /// _coroutine so the button can be tapped again.
    /// </summary>
    private IEnumerator WaitForEndOfSoundAndSendTapMessage() {
        float lElapsed = 0f;
        while (lElapsed < _clipLengthSec) {
            lElapsed += Time.deltaTime;
            yield return false;
        }
        
        // The parent must handle OnButtonTap(Level); LevelSelector does, and it reads these
        // buttons from its own children.
        this.gameObject.transform.parent.gameObject.SendMessage("OnButtonTap", _level);
        _coroutine = null;
    }
    
    public Level GetLevel() {
        return _level;
    }
}
