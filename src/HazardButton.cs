/*
 * Drives one hazard button. It holds a hazard type and a count of remaining uses, and swaps its
 * frame and center sprites to show selected, normal or disabled. A tap is passed by SendMessage to
 * the object named HazardPanel, which decides the selection and calls Select back; drags are
 * relayed to World. Awake must run before OnPointerDown, and Initialize before any Select, Spend
 * or SetEnable, since RefreshVisual needs the children and sprites that Initialize stores.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HazardButton : MonoBehaviour {
    private TrackNodesEnum _type;
    private int _count;
    private bool _selected;
	private bool _disabled;
    private GameObject _centerObject;
    private GameObject _countTextObject;
    /// <summary>
    /// Six sprites in the order HazardPanel.AddButton builds them: frame selected, frame normal,
    /// frame disabled, then center selected, center normal, center disabled.
    /// </summary>
    private List<Sprite> _sprites;
    private AudioSource _audioSource;
    private World _world;
	
	
    protected void Awake() {
        _audioSource = gameObject.GetComponent<AudioSource>();
        _world = GameObject.Find("World").GetComponent<World>();
    }
    
    public void Initialize(TrackNodesEnum aType, int aCount, List<Sprite> aSprites) {
        _type = aType;
        _count = aCount;
        _sprites = aSprites;
        _selected = false;
        _disabled = false;
        
        // Only direct children are searched by name. RefreshVisual needs both Center and Counter,
        // and any Label child is hidden.
        foreach (Transform child in gameObject.transform) {
            if (child.name == "Center") {
                _centerObject = child.gameObject;
            }
            if (child.name == "Counter") {
                _countTextObject = child.gameObject;
            }
            if (child.name == "Label") {
                child.gameObject.SetActive(false);
            }
        }
		
        RefreshVisual();
    }
    
    public void OnPointerDown() {
        // Taps on an empty or disabled button are ignored, so the panel never selects it.
        if (_count > 0 && !_disabled) {
            if (!_selected) {
                // only play sound when selection
                _audioSource.Play();
            }
            
            GameObject.Find("HazardPanel").SendMessage("OnButtonTap", gameObject);
        }
    }
    
    
    public void OnBeginDrag() {
        _world.OnHazardBeginDrag();
    }
    
    public void OnDrag() {
        _world.OnHazardDrag();
    }
    
    public void OnEndDrag() {
        _world.OnHazardEndDrag();
    }
    
    public void Select(bool aSelect) {
        _selected = aSelect;
        RefreshVisual();
    }
    
    /// <summary>
    /// The count stops at zero, and the remaining count is returned so the panel can clear its
    /// selection. Spending the last use, say from 1, returns 0 and turns the button disabled.
    /// </summary>
    public int Spend() {
        if (_count > 0) {
            _count--;
        }
        
        RefreshVisual();
					
        return _count;
    }
	
    public void SetEnable(bool aIsEnabled) {
        _disabled = !aIsEnabled;
        RefreshVisual();
    }
	
    public TrackNodesEnum GetHazardType() {
        return _type;
    }
    
    public int GetCount() {
        return _count;
    }
    
    private void RefreshVisual() {
        Color lCountTextColor = _countTextObject.GetComponent<Text>().color;

        if (_count > 0 && !_disabled) {
            if (_selected) {
                _centerObject.GetComponent<Image>().sprite = _sprites[3];
                gameObject.GetComponent<Image>().sprite = _sprites[0];
                _countTextObject.GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
            } else {
                _centerObject.GetComponent<Image>().sprite = _sprites[4];
                gameObject.GetComponent<Image>().sprite = _sprites[1];
                _countTextObject.GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
            }
        } else {
            // Reaching this branch latches _disabled to true, so a later SetEnable(true) on a
            // button with zero uses still shows it disabled. The counter text keeps its color but
            // gets alpha 0.
            _selected = false;
			_disabled = true;
            _centerObject.GetComponent<Image>().sprite = _sprites[5];
            gameObject.GetComponent<Image>().sprite = _sprites[2];
            _countTextObject.GetComponent<Text>().color = new Color(lCountTextColor.r, lCountTextColor.g, lCountTextColor.b, 0f);
        }

        _countTextObject.GetComponent<Text>().text = _count.ToString();
    }
    
    /// <summary>
    /// Maps the five hazard types to fixed colors; any other type yields opaque black.
    /// </summary>
    private Color GetHazardColor(TrackNodesEnum aType) {
        Color lColor = new Color(0f, 0f, 0f, 1f);
        
        switch (aType) {
            case TrackNodesEnum.boost :
            lColor = new Color(0.271f, 0.714f, 0.286f, 1f);
            break;
            case TrackNodesEnum.slow :
            lColor = new Color(0.973f, 0.596f, 0.114f, 1f);
            break;
            case TrackNodesEnum.knockout :
            lColor = new Color(0.937f, 0.235f, 0.141f, 1f);
            break;
            case TrackNodesEnum.swap :
            lColor = new Color(0.251f, 0.412f, 0.698f, 1f);
            break;
            case TrackNodesEnum.ghost :
            lColor = new Color(0.659f, 0.227f, 0.439f, 1f);
            break;
        }
        
        return lColor;
    }
}
