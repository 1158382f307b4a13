/*
 * Walks a new player through the first steps: the permission question, opening the side menu,
 * and the challenges button. Each step is a state of the tank screen with its hint; the step
 * reached is saved, so a later start goes on from it and a finished walk-through never comes back.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnboardingController : MonoBehaviour
{
	public GameObject panel;
	public Text hintText;
	public GameObject permissionButtons;

	private OnboardingData data;

	private static OnboardingController instance = null;

	public static OnboardingController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<OnboardingController>();
			}
			return instance;
		}
	}

	public void StartNewGame()
	{
		data = SaveLoad.gameData.onboarding;
		data.mIsCompleted = false;
		Show(GameState.OnboardingPermission);
	}

	public void Load(OnboardingData onboarding)
	{
		data = onboarding;
		if (data != null && !data.mIsCompleted)
		{
			Show(data.mCurrentState);
		}
	}

	/// <summary>The step is done: on to the next one, or the end. Granting the permission turns the notifications on.</summary>
	public void NextState()
	{
		if (data == null || data.mIsCompleted)
		{
			return;
		}
		switch (data.mCurrentState)
		{
			case GameState.OnboardingPermission:
				GameProgress.settingsNotifyAsItHappens = true;
				GameProgress.settingsNotifyMoreThanAverage = true;
				GameProgress.settingsNotifyMoreThanYesterday = true;
				GameController.Instance.SaveGame();
				Show(GameState.OnboardingAllowOpenMenu);
				break;
			case GameState.OnboardingAllowOpenMenu:
			case GameState.OnboardingOffOpenMenu:
				Show(GameState.OnboardingAllowChallenge);
				break;
			default:
				data.mIsCompleted = true;
				panel.SetActive(false);
				UiController.Instance.ChangeState(GameState.FishTank);
				SaveLoad.Save();
				break;
		}
	}

	/// <summary>The player did not grant the permission.</summary>
	public void Decline()
	{
		if (data != null && data.mCurrentState == GameState.OnboardingPermission)
		{
			Show(GameState.OnboardingOffOpenMenu);
		}
	}

	private void Show(GameState step)
	{
		data.mCurrentState = step;
		UiController.Instance.ChangeState(step);
		panel.SetActive(true);
		permissionButtons.SetActive(step == GameState.OnboardingPermission);
		switch (step)
		{
			case GameState.OnboardingPermission:
				hintText.text = "May your fish tell you how your steps are going?";
				break;
			case GameState.OnboardingAllowOpenMenu:
			case GameState.OnboardingOffOpenMenu:
				hintText.text = "Swipe right on the menu button to open the menu.";
				break;
			default:
				hintText.text = "Tap the challenges button.";
				break;
		}
		SaveLoad.Save();
	}
}
