/*
 * Runs the level selection screen for one world. Start passes every level from GameData and the
 * selected world to Initialize. Initialize shows the world's total stars, may move the panel clear
 * of the back button, and configures the existing child LevelButtons in level order. A level tap
 * disables all child buttons and opens the race popup, and OnRacePopupClose enables them again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelector : MonoBehaviour {
	
    private Level[] _levels;
	public Sprite[] LevelButtonSprites;
	private Sprite[] _buttonSprites;
	private string[] _buttonSpriteNames;
    
    private GameObject gameDataGO;
    
    [SerializeField]
    private TotalStarsCounter totalStarsCounter;
    [SerializeField]
    private RacePopup racePopup;
    
    private GameData gameDataReference;
    
    void Awake() {
        gameDataGO = GameObject.Find("GameData");
        gameDataReference = gameDataGO.GetComponent<GameData>();
    }
	
    void Start() {
        Initialize(gameDataReference.GameLevels, Main.GetSelectedWorldName());
    }

    public void Initialize(Level[] aLevels, WorldsEnum aWorldName) {
        _levels = aLevels;
		int lLevelNumber = 0;
		int lPoints = 0;
		// Counts this world's levels and sums their star ratings for the total stars counter.
		for (int i = 0; i < _levels.Length; i++)
        		{
            		if (_levels[i].GetWorld() == aWorldName)
            		{
            		     lLevelNumber++;
		                lPoints += _levels[i].GetStarRating();
            		}
        		}
		totalStarsCounter.SetValue(lPoints);
		if (lLevelNumber > 24) {
			Canvas lCanvas = GameObject.FindObjectOfType<Canvas>();
			GameObject lBackButtonObject =  GameObject.Find("BackButton");
			// Both edges are world-space x: the center plus or minus half the rect width times the
			// canvas scale factor.
			float lLevelSelectorLeft = gameObject.transform.position.x - (GetComponent<RectTransform>().rect.width / 2) * lCanvas.scaleFactor;
			float lBackButtonRight = lBackButtonObject.transform.position.x + (lBackButtonObject.GetComponent<RectTransform>().rect.width / 2) * lCanvas.scaleFactor;
				
			if (lLevelSelectorLeft < lBackButtonRight) {
				float lLevelSelectorTop = 172 + 432;
				// The fixed world y becomes a viewport fraction, is halved, and is mapped onto a
				// canvas centered at zero. A fraction of 0.8 halves to 0.4, and on a 1000-unit
				// canvas gives -500 + 400 = -100.
				lLevelSelectorTop = Camera.main.WorldToViewportPoint(new Vector3(0f,lLevelSelectorTop,0f)).y;
				float lLevelSelectorY = lLevelSelectorTop / 2.0f;
				lLevelSelectorY = -lCanvas.GetComponent<RectTransform>().rect.height/2 + lLevelSelectorY*lCanvas.GetComponent<RectTransform>().rect.height;
					
				GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x,lLevelSelectorY);		
					
			}	
		}
	
        CreateButtons(aWorldName);
	
        if (Main.IsDeviceiPhoneX(false)) {
            GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0.58f;
            GameObject lUI = GameObject.Find("BackButton");
            lUI.GetComponent<RectTransform>().anchoredPosition = new Vector2(lUI.GetComponent<RectTransform>().anchoredPosition.x + MainMenuManager.K_IPHONEX_NAVBUTTON_SHIFT_X, lUI.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }
	
    public void OnButtonTap(Level aLevel) {
        foreach (Transform lChild in transform) {
            lChild.GetComponent<Button>().interactable = false;
        }
        
        racePopup.Show("OnLevelSelected", aLevel, this);
    }
    
    public void OnRacePopupClose() {
        foreach (Transform lChild in transform) {
            lChild.GetComponent<Button>().interactable = true;
        }
    }
    
	private void CreateButtons(WorldsEnum aWorldName) {
        bool lIgnoreTierRequirements = gameDataReference.IsGameCheatActive();
        bool lLockAtNextAvailable = false;
        
		
        int lLevelNumber = 1;
		int lPoints = 0;
        for (int i = 0; i < _levels.Length; i++) {
            if (_levels[i].GetWorld() == aWorldName) {

                // The n-th level of this world drives child n-1, so the selector needs at least as
                // many children as the world has levels.
                LevelButton lLevelButtonScript = gameObject.transform.GetChild(lLevelNumber - 1).GetComponent<LevelButton>();
                
	
				int lUnlockedSpriteIndex = (int)aWorldName + 3;
				int lLockedSpriteIndex = 0;
				if (_levels[i].GetStyle() == LevelStylesEnum.turbo) {
					lUnlockedSpriteIndex = 2;
					lLockedSpriteIndex = 1;						
				}
                if (!lLockAtNextAvailable) {
					// lPoints is the running sum of the star requirements of the earlier levels in
					// this world, compared against the world's total stars.
					lLevelButtonScript.Initialize(lLevelNumber.ToString(), lPoints, totalStarsCounter.GetValue(), _levels[i], LevelButtonSprites[lUnlockedSpriteIndex], LevelButtonSprites[lLockedSpriteIndex]);						
                } else {
                    lLevelButtonScript.Initialize(lLevelNumber.ToString(), -1, -1, _levels[i], LevelButtonSprites[lUnlockedSpriteIndex],LevelButtonSprites[lLockedSpriteIndex]);
                }

                lLevelNumber++;

                // The flag is set after this level is initialized, so the first level with no
                // stars still shows as locked or available, and only the levels after it are
                // hidden. With the cheat active, nothing is hidden.
                if (!lIgnoreTierRequirements && lLevelButtonScript.GetLevel().GetStarRating() == 0) {
                    lLockAtNextAvailable = true;
                }
				lPoints +=  gameDataReference.ComputeStarRequirementRatio(_levels[i].GetStarPotential());
            }
        }
	}
}
