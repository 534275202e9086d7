/*
 * Shows an interstitial ad from CTService on request. Show activates the object, stores a
 * callback, starts a coroutine that waits for a load-success event, and asks the SDK to preload
 * the slot. When that event fires, the coroutine shows the ad. SDK events are subscribed in
 * OnEnable and removed in OnDisable, and they share isReady and onComplete with the coroutine. A
 * load failure reports false and stops the wait, and closing the ad reports true.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CTCanvas : MonoBehaviour {
	private Action<bool> onComplete;
	private Coroutine waitLoadingRoutine;
	private bool isReady;
	private GameData gameData;
	/// <summary>
	/// Built once in Awake and reused by every WaitLoading run; it keeps yielding while isReady is
	/// false.
	/// </summary>
	private WaitWhile waitWhileReady;

	private void Awake(){
		// Find returns null when no active object named GameData exists, and the GetComponent call
		// then throws.
		gameData = GameObject.Find("GameData").GetComponent<GameData>();
		waitWhileReady = new WaitWhile(()=>{ return !isReady;});
	}

	private void Start(){
		CTServiceSDK.CTService.preloadInterstitialWithSlotId("YOUR_INTERSTITIAL_SLOT_ID_1");
		CTServiceSDK.CTService.preloadInterstitialWithSlotId("YOUR_INTERSTITIAL_SLOT_ID_2");
	}

	private void OnDestroy(){
		CTServiceSDK.CTService.release();
	}

	private void OnEnable(){
		setupDelegates();
	}

	private void setupDelegates(){
		CTServiceSDK.CTService.interstitialLoadSuccess += CTInterstitialLoadSuccess;
		CTServiceSDK.CTService.interstitialLoadFailed += CTInterstitialLoadingFailed;
		CTServiceSDK.CTService.interstitialDidClickRewardAd += CTInterstitialDidClickRewardAd;
		CTServiceSDK.CTService.interstitialJumpfailed += CTInterstitialJumpfailed;
		CTServiceSDK.CTService.interstitialClose += CTInterstitialClose;
	}

	private void OnDisable(){
		CTServiceSDK.CTService.interstitialLoadSuccess -= CTInterstitialLoadSuccess;
		CTServiceSDK.CTService.interstitialLoadFailed -= CTInterstitialLoadingFailed;
		CTServiceSDK.CTService.interstitialDidClickRewardAd -= CTInterstitialDidClickRewardAd;
		CTServiceSDK.CTService.interstitialJumpfailed -= CTInterstitialJumpfailed;
		CTServiceSDK.CTService.interstitialClose -= CTInterstitialClose;
	}

	public void Show(string slot_id, Action<bool> aOnComplete){
		// If the object was inactive, this runs OnEnable, which subscribes the SDK handlers before
		// the preload request below.
		gameObject.SetActive(true);
		onComplete = aOnComplete;
		isReady = false;
		// An earlier Show's pending wait is dropped, so only the newest request goes on to show an
		// ad.
		if(waitLoadingRoutine != null){
			StopCoroutine(waitLoadingRoutine);
		}
		waitLoadingRoutine = StartCoroutine(WaitLoading(slot_id));
		CTServiceSDK.CTService.preloadInterstitialWithSlotId(slot_id);
	}

	private IEnumerator WaitLoading(string slot_id){
		// Resumes only after a load-success callback sets isReady; Show resets it to false first,
		// so a load that finished before Show is not counted, and then requests a new load.
		yield return waitWhileReady;
		CTServiceSDK.CTService.showInterstitial();
		waitLoadingRoutine = null;
	}

	/// <summary>
	/// Invokes the callback at most once per Show, and clears it so a later close or failure event
	/// does not report again.
	/// </summary>
	private void Close(bool result){
		if(onComplete != null){
			onComplete(result);
			onComplete = null;
		}
	}

	private void CTInterstitialLoadSuccess(){
		Debug.Log("U3D delegate, CTInterstitialLoadSuccess");
		isReady = true;
	}
	private void CTInterstitialLoadingFailed(string error){
		Debug.Log("U3D delegate, CTInterstitialLoadingFailed. " + error);
		isReady = false;
		Close(false);
		if(waitLoadingRoutine != null){
			StopCoroutine(waitLoadingRoutine);
			waitLoadingRoutine = null;
		}
	}
	private void CTInterstitialDidClickRewardAd(){
		Debug.Log("U3D delegate, CTInterstitialDidClickRewardAd");
	}
	private void CTInterstitialJumpfailed(){
		Debug.Log("U3D delegate, CTInterstitialWillLeaveApplication");
	}
	private void CTInterstitialClose(){
		Debug.Log("U3D delegate, CTInterstitialClose");
		isReady = false;
		Close(true);
	}
}
