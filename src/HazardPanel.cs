/*
 * Builds the row of hazard buttons and tracks the single selected one. Initialize places the
 * panel, loads the button_hazard sprite sheet and creates a button for each entry with nonzero
 * usage, after adding one use to the type returned by GameData.PopExtraHazard. Buttons report taps
 * through OnButtonTap, and Refresh then tells every button whether it is the selected one. Other
 * code reads the selection with GetSelectedHazardType and consumes it with OnSpendHazard, while
 * pointer enter and exit keep a hover flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class HazardPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    private List<GameObject> _buttons = new List<GameObject>();
    private GameObject _selectedButton;
    private HazardButton _selectedButtonScript;
    private Sprite[] _buttonSprites;
    /// <summary>
    /// Holds the name of each sprite at the same index as _buttonSprites, so sprites can be found
    /// by name with Array.IndexOf.
    /// </summary>
    private string[] _buttonSpriteNames;
    public const string K_LABEL_TEXT_BOOST = "BOOST";
    public const string K_LABEL_TEXT_SLOW = "SLOW";
    public const string K_LABEL_TEXT_KNOCKOUT = "KNOCKOUT";
    public const string K_LABEL_TEXT_GHOST = "GHOST";
    public const string K_LABEL_TEXT_SWAP = "SWAP";
    private bool _isMouseOverButton;


    public void Initialize(HazardButtonData[] aButtonsData ,float aTopY) {
		TrackNodesEnum lExtraHazard = GameObject.Find("GameData").GetComponent<GameData>().PopExtraHazard();
        _selectedButton = null;
        _selectedButtonScript = null;
		
        // The world height aTopY becomes a viewport fraction, then canvas units, and the panel
        // sits halfway. For example, 0.3 of a 1000-unit canvas gives 300, so the panel y is 150.
        float lTopY = Camera.main.WorldToViewportPoint(new Vector3(0f,aTopY,0f)).y;
        lTopY = lTopY * GameObject.Find("Canvas").GetComponent<RectTransform>().rect.height;
        float lPanelY = lTopY / 2.0f;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x , lPanelY);	
		
        // AddButton looks sprites up in these arrays, so they must be filled before any button is
        // added.
        _buttonSprites = Resources.LoadAll<Sprite>("button_hazard");
        _buttonSpriteNames = new string[_buttonSprites.Length];
        for (int i = 0; i < _buttonSpriteNames.Length; i++) {
            _buttonSpriteNames[i] = _buttonSprites[i].name;
        }


        for (uint i = 0; i < aButtonsData.Length; i++) {
			if(aButtonsData[i].Type == lExtraHazard)
            {
				// The extra use is written into the caller's array element, so the caller sees the
				// raised usage too.
				aButtonsData[i].Usage+=1;
            }
            
            // only create buttons if we have usages to show
            if (aButtonsData[i].Usage != 0) { 
                AddButton(aButtonsData[i].Type, aButtonsData[i].Usage);
            }
        }
    }
    
    /// <summary>
    /// Tapping the already selected button keeps it selected; selection never toggles off here.
    /// </summary>
    public void OnButtonTap(GameObject aTappedButton) {
        _selectedButton = aTappedButton;
        _selectedButtonScript = _selectedButton.GetComponent<HazardButton>();
        Refresh();
    }
    
    public void OnPointerEnter(PointerEventData data) {
        _isMouseOverButton = true;
    }
    
    public void OnPointerExit(PointerEventData data) {
        _isMouseOverButton = false;
    }

    public bool IsPointerOverHazardButton() {
        return _isMouseOverButton;
    }
    
    private void Refresh() {
        for (int i = 0; i < _buttons.Count; i++) {
            if (_buttons[i] == _selectedButton) {
                _selectedButtonScript.Select(true);
            } else {
                _buttons[i].GetComponent<HazardButton>().Select(false);
            }
        }
    }
    
    
    /// <summary>
    /// Needs a current selection, since the selected script is used without a null check. When the
    /// spent button reaches zero the selection is cleared, so GetSelectedHazardType then returns
    /// none.
    /// </summary>
    public void OnSpendHazard() {
        if (_selectedButtonScript.Spend() == 0) {
            _selectedButton = null;
            _selectedButtonScript = null;
        }

        gameObject.GetComponent<AudioSource>().Play();
        Refresh();
    }
    
    public TrackNodesEnum GetSelectedHazardType() {
        if (_selectedButton == null) {
            return TrackNodesEnum.none;
        } else { 
            return _selectedButtonScript.GetHazardType();
        }
    }
    
    public int GetRemainingNumberOfHazards() {
        int lTotalHazards = 0;
        for (int i = 0; i < _buttons.Count; i++) {
            lTotalHazards += _buttons[i].GetComponent<HazardButton>().GetCount();
        }
        
        return lTotalHazards;
    }
    
    /// <summary>
    /// Sums every button of the given type, so duplicate entries for one type in the button data
    /// are counted together.
    /// </summary>
    public int GetRemainingNumberOfHazardsByType(TrackNodesEnum aNodeType) {
        int lTotalHazardByType = 0;
        for (int i = 0; i < _buttons.Count; i++) {
            if (_buttons[i].GetComponent<HazardButton>().GetHazardType() == aNodeType) {
                lTotalHazardByType += _buttons[i].GetComponent<HazardButton>().GetCount();
            }
        }
        
        return lTotalHazardByType;
    }
    
    
    public void AddButton(TrackNodesEnum aHazardType, int aUsage) {
        // The prefab is loaded from Resources and parented with worldPositionStays false, so it
        // keeps its local layout values under the panel.
        _buttons.Add(Instantiate(Resources.Load ("HazardButton")) as GameObject);
        _buttons[_buttons.Count - 1].transform.SetParent(gameObject.transform, false);
        
        List <Sprite>lSprites = new List<Sprite>();
        // The order of these six sprites must match the indices RefreshVisual uses. A missing name
        // makes IndexOf return -1, which throws when used as an index.
        lSprites.Add(_buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_frame_selected")]);
        lSprites.Add(_buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_frame_" + aHazardType.ToString())]);
        lSprites.Add(_buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_frame_disabled")]);
        lSprites.Add(_buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_center_" + aHazardType.ToString() + "_selected")]);
        lSprites.Add(_buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_center_" + aHazardType.ToString())]);
        lSprites.Add(_buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_center_" + aHazardType.ToString() + "_disabled")]);

        _buttons[_buttons.Count - 1].GetComponent<HazardButton>().Initialize(aHazardType, aUsage, lSprites);
    }
    
    /// <summary>
    /// Returns the normal center sprite of the type, the same one a button shows when unselected.
    /// </summary>
    public Sprite GetHazardFrameSprite(TrackNodesEnum aHazardType) {
        return _buttonSprites[System.Array.IndexOf(_buttonSpriteNames, "button_hazard_center_" + aHazardType.ToString())];
    }
}
