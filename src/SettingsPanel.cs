/*
 * Shows the GameProgress notification and privacy settings as toggles while the panel is enabled.
 * It copies them back and saves through GameController when the panel is disabled, so changes are
 * committed on close. While the panel is active, a touch that does not land on an object tagged
 * "Popup" switches the UI back to the fish tank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class SettingsPanel : MonoBehaviour
{
	public Toggle moreThanYesterday;
	public Toggle moreThanAverage;
	public Toggle asItHappens;
	public Toggle dailyDigest;
	public Toggle pedometerData;
	public Toggle locationData;
	public Toggle friendsCanView;

	public Text dailyDigestTimer;
	public Button feedback;

	void OnEnable()
	{
		moreThanYesterday.isOn = GameProgress.settingsNotifyMoreThanYesterday;
		moreThanAverage.isOn = GameProgress.settingsNotifyMoreThanAverage;
		asItHappens.isOn = GameProgress.settingsNotifyAsItHappens;
		dailyDigest.isOn = GameProgress.settingsNotifyDailyDigest;

		pedometerData.isOn = GameProgress.settingsAllowPedometerData;
		locationData.isOn = GameProgress.settingsAllowLocationData;
		friendsCanView.isOn = GameProgress.settingsFriendsCanView;

		// The stored daily digest time is a count of minutes, shown as text through
		// Utils.MinutesToTimeStr.
		dailyDigestTimer.text = Utils.MinutesToTimeStr(GameProgress.settingsNotifyDailyDigestTime);
	}

	void OnDisable()
	{
		GameProgress.settingsNotifyMoreThanYesterday = moreThanYesterday.isOn;
		GameProgress.settingsNotifyMoreThanAverage = moreThanAverage.isOn;
		GameProgress.settingsNotifyAsItHappens = asItHappens.isOn;
		GameProgress.settingsNotifyDailyDigest = dailyDigest.isOn;

		GameProgress.settingsAllowPedometerData = pedometerData.isOn;
		GameProgress.settingsAllowLocationData = locationData.isOn;
		GameProgress.settingsFriendsCanView = friendsCanView.isOn;

		GameController.Instance.SaveGame();
	}

	// Update is called once per frame
	void Update ()
	{
		// Only the first touch is checked, and only in the frame it begins.
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch (0);
			
			if (touch.phase == TouchPhase.Began) { 
				PointerEventData p = new PointerEventData (EventSystem.current); 
				p.position = touch.position; 
				List<RaycastResult> results = new List<RaycastResult> (); 
				EventSystem.current.RaycastAll (p, results); 
				// A raycast hit on any object tagged "Popup" keeps the panel open. A touch that
				// hits no such object closes it, even one on the panel's own controls or on empty
				// space.
				if (results.Count > 0) {
					foreach (RaycastResult hit in results) {
						if (hit.gameObject.tag == "Popup") {
							return;
						}
					}
				}
				UiController.Instance.ChangeState (GameState.FishTank);
			}
		}
	}
}
