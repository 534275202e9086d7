/*
 * Pre-race popup that starts a race either by spending stamina or by playing a rewarded video ad,
 * and offers a second video ad that spins a power-up lottery. Show stores the race message name
 * and level, starts the stamina meter blinking, and subscribes SetButton to stamina changes. A
 * race starts when that message is sent with the level to the object named "Scripts". Each ad path
 * disables the buttons and shows a loading indicator, checks the internet connection with a
 * 2-second argument, then opens an ad widget. The ad callback then hides the popup or shows an
 * error.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class RacePopup : MonoBehaviour
{
	private Level level;
	private string message;
	[SerializeField] private StaminaManager staminaMeter;
	[SerializeField] private GameObject movieButton;
	[SerializeField] private Image playButton;
	[SerializeField] private PowerUpLottery  powerUpLottery;
	[SerializeField] private Text popupDescription;
	[SerializeField] private Text popupTitle;
	[SerializeField] private Text powerUpDescription;
	[SerializeField] private Button goButton;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Button powerUpButton;
	[SerializeField] private ErrorPopUp errorPopUp;
	[SerializeField] private CTCanvas adWidgetPrefab;
	[SerializeField] private GameObject loading;
	[SerializeField] private MonoBehaviour caller;
	
	private GameData gameData;

	/// <summary>
	/// Static, so it is shared by every popup instance; it flips between 0 and 1. With 3 stamina,
	/// tap 1 spends stamina (0→1), tap 2 takes the ad path and resets it to 0, and tap 3 spends
	/// stamina again.
	/// </summary>
	private static int racesSinceLastAd = 0;

	private string popupFull;
	private string popupEmpty;

	private bool  isAdConfigLoaded = false;

	private CTCanvas adWidget;


	private void Awake()
	{
		gameData = GameObject.Find("GameData").GetComponent<GameData>();
	}

	// Show adds the stamina listener again, so it is removed whenever the popup is hidden or unloaded.
	private void OnDisable()
	{
		gameData.RemoveStaminaChangeListener(SetButton);
	}

	/// <summary>
	/// Loops until stopped: each second it shows one unit less for half a second, then restores the
	/// real value, so the next unit to be spent flashes.
	/// </summary>
	private IEnumerator MeterBlinker()
	{
    	while (true) {
			yield return new WaitForSeconds(0.5f);
			int stamina = gameData.GetStamina();
			staminaMeter.ForceValue(stamina - 1);
			yield return new WaitForSeconds(0.5f);
			staminaMeter.UpdateValue();
    	}
	}

	public void PlayPowerupVideo(){

		EnableButtons(false);
		loading.SetActive(true);

		StartCoroutine(gameData.CheckInternetConnection(CheckInternetPlayPowerUpCB, 2f));
	}

	private void CheckInternetPlayPowerUpCB(bool aHasInternet)
	{
		if (aHasInternet){

			// Guards against a second widget while an ad is pending; PowerUpVideoCB clears the
			// field once the ad reports back.
			if (adWidget == null){
				adWidget = Instantiate(adWidgetPrefab);
				adWidget.Show("POWERUP_AD_ZONE_ID", PowerUpVideoCB);
			}
		} else {
			loading.SetActive(false);
			errorPopUp.gameObject.SetActive(true);
			errorPopUp.Show(gameData.CurrentLocalization.NoInternet, () => {
				EnableButtons(true);
			});
		}
	}

	public void PowerUpVideoCB(bool result){
		
		loading.SetActive(false);

		if (result){
			// The lottery spin runs only after a completed ad; failure re-enables the buttons
			// instead.
			powerUpLottery.Spin();
		} else {
			errorPopUp.gameObject.SetActive(true);
			errorPopUp.Show(gameData.CurrentLocalization.ErrorWithAd, () =>
				{
					EnableButtons(true);
				}
			);
		}

		adWidget = null;
	}

	public void OnButtonTap()
	{
		// Stamina is spent only when some remains and the previous race was not paid with stamina;
		// otherwise the race needs an ad.
		if (gameData.GetStamina() > 0 && racesSinceLastAd == 0) {
			racesSinceLastAd++;
			gameData.UseStamina();
			Hide();
			GameObject.Find("Scripts").SendMessage(message, level);
		} else {
			racesSinceLastAd = 0;

			EnableButtons(false);
			loading.SetActive(true);

			StartCoroutine(gameData.CheckInternetConnection(CheckInternetStaminaCB, 2f));
		}
	}

	private void CheckInternetStaminaCB(bool aHasInternet)
	{
		if (aHasInternet){

			if (adWidget == null){
				adWidget = Instantiate(adWidgetPrefab);
				adWidget.Show("STAMINA_AD_ZONE_ID", StaminaVideoCB);
			}
		} else {
			loading.SetActive(false);
			errorPopUp.gameObject.SetActive(true);
			errorPopUp.Show(gameData.CurrentLocalization.NoInternet, () => {
				EnableButtons(true);
			});
		}
	}

	public void StaminaVideoCB(bool result)
	{
		loading.SetActive(false);

		// On failure the race still starts, but only after the error popup is dismissed; the popup
		// stays shown in that case.
		if (result == true)
		{
			Hide();
			GameObject.Find("Scripts").SendMessage(message, level);
		} else {
			errorPopUp.gameObject.SetActive(true);
			errorPopUp.Show(gameData.CurrentLocalization.ErrorWithAd, () =>
				{
					GameObject.Find("Scripts").SendMessage(message, level);
				}
			);
		}

		adWidget = null;
	}

	public void OnCancelTap()
	{
		if (caller != null) {
			// The caller is notified by message name, so it needs an OnRacePopupClose method to
			// react.
			caller.SendMessage("OnRacePopupClose");
		}
		Hide();
	}

	public void Show(string aMessage, Level aLevel = null, MonoBehaviour aCaller = null)
	{
		gameObject.SetActive(true);
		level = aLevel;
		// Without a level the lottery keeps its current power-up limit.
		if (level != null) {
			powerUpLottery.RestrictNbPowerUps(level);
		}
		message = aMessage;
		caller = aCaller;
		StartCoroutine(MeterBlinker());
		gameData.AddStaminaChangeListener(SetButton);

		popupTitle.text = gameData.CurrentLocalization.RacePopupTitle;
		powerUpDescription.text = gameData.CurrentLocalization.RacePopupLotteryDescription;

		EnableButtons(true);
		SetButton();
	}

	public void SetButton()
	{
		// With stamina left the play button shows; at zero the movie button replaces it and the
		// locked description is used.
		if (gameData.GetStamina() > 0) {
			playButton.sprite = gameData.CurrentLocalization.PlayButtonWord;
			playButton.gameObject.SetActive(true);
			movieButton.SetActive(false);
			popupDescription.text = string.Format(gameData.CurrentLocalization.RacePopupDescription, GameData.K_MAX_STAMINA);
		} else {
			playButton.gameObject.SetActive(false);
			movieButton.SetActive(true);
			popupDescription.text = string.Format(gameData.CurrentLocalization.RacePopupDescriptionLocked, GameData.K_MAX_STAMINA);
		}
	}

	private void EnableButtons(bool value)
	{
		goButton.interactable = value;
		cancelButton.interactable = value;
		powerUpButton.interactable = value;
	}

	public void Hide() {
		StopCoroutine(MeterBlinker());
		gameObject.SetActive(false);
	}
}
