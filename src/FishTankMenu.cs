/*
 * Controls the slide-out side menu. Swipes on the open/close button and clicks on the menu buttons
 * become UiController state changes, or steps of the onboarding flow while it is active. ShowPanel
 * and HidePanel slide the panel by panelSize with named iTween moves, and they disable the buttons
 * while it moves. The _moving flag marks a tween in progress. The iTween completion callback
 * re-enables the buttons and clears the flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FishTankMenu : MonoBehaviour
{
	/// <summary>
	/// Horizontal distance the panel travels per show or hide tween. It is negated for hiding.
	/// </summary>
	public int panelSize;
	
	public Button editButton;
	public Button tankButton;
	public Button friendsButton;
	public Button challengesButton;
	public Button settingsButton;
	public Button openCloseButton;
	
	private Swipe mSwipeComponent;
	/// <summary>
	/// Anchored position captured in Start. A slide that gets interrupted snaps back here before
	/// anything else happens.
	/// </summary>
	private Vector3 panelOriginalPosition;
	private bool _moving;

	void Awake()
	{
		// Requires a Swipe component on the open/close button's object. Subscribing here in Awake
		// means swipes are handled before Start runs.
		mSwipeComponent = openCloseButton.gameObject.GetComponent<Swipe>();
		mSwipeComponent.OnSwipeRight += OnSwipeRight;
		mSwipeComponent.OnSwipeLeft += OnSwipeLeft;
		
		tankButton.onClick.AddListener (OnTankButtonClick);

	}

	void OnTankButtonClick ()
	{
		UiController.Instance.ChangeState (GameState.TankBackgroundSelect);
	}
	
	// Use this for initialization
	void Start ()
	{
		panelOriginalPosition = gameObject.GetComponent<RectTransform>().anchoredPosition;
		_moving = false;
	}
	
	void OnSwipeRight()
	{
		// During the open-menu onboarding steps, a right swipe advances onboarding instead of
		// changing the UI state directly.
		if(UiController.Instance.State == GameState.OnboardingAllowOpenMenu 
		   || UiController.Instance.State == GameState.OnboardingOffOpenMenu){
			OnboardingController.Instance.NextState();
		}
		else if(UiController.Instance.State <= GameState.FishTankWithMenu){
			UiController.Instance.ChangeState(GameState.FishTankWithMenu);
		}
	}
	
	void OnSwipeLeft()
	{
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			UiController.Instance.ChangeState(GameState.FishTank);
		}else if(UiController.Instance.State == GameState.OnboardingAllowChallenge 
		         || UiController.Instance.State == GameState.OnboardingOffOpenMenu){
			OnboardingController.Instance.NextState();
		}
	}
	
	/// <summary>
	/// Acts as a toggle. When the menu is open it takes the close path; otherwise it takes the open
	/// path, which includes the onboarding cases.
	/// </summary>
	public void OnOpenCloseButtonClick()
	{
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			OnSwipeLeft();
		}else{
			OnSwipeRight();
		}
	}
	
	private void SetActiveMenuButtons(bool value)
	{
		editButton.interactable = value;
		// Routed through SetTankButtonInteractable so that enabling the menu still leaves the tank
		// button locked when the required item is missing.
		SetTankButtonInteractable(value);
		friendsButton.interactable = value;
		challengesButton.interactable = value;
		settingsButton.interactable = value;
	}
	
	/// <summary>
	/// Starts a 0.5 s move of -panelSize named "hideMenu" when the panel is idle. If a tween is
	/// already running, it stops "showMenu", snaps the panel to the original position and
	/// re-enables the buttons without starting a hide tween.
	/// </summary>
	public void HidePanel()
    {
        if(!_moving)
        {
			SetActiveMenuButtons(false);
            _moving = true;
            
            Hashtable args = new Hashtable();
	 
	        args.Add("name","hideMenu");
	        args.Add("x",-panelSize);
	        args.Add("time",0.5f);
	        // iTween calls this method by name on the same GameObject, so the string must stay
	        // equal to EnableOpenCloseButton, even though that method is private.
	        args.Add("oncomplete","EnableOpenCloseButton");
	        iTween.MoveBy(this.gameObject,args);
        }
        else
        {
			iTween.StopByName("showMenu");
			gameObject.GetComponent<RectTransform>().anchoredPosition = panelOriginalPosition;
			EnableOpenCloseButton();			
        }
    }

    /// <summary>
    /// If a hide tween is running, it is stopped and the panel snaps to the original position. The
    /// flag is then cleared so the recursive call starts a fresh +panelSize show from that
    /// position. The recursion ends after one level because _moving is false.
    /// </summary>
    public void ShowPanel()
    {
        if (!_moving)
        {
			SetActiveMenuButtons(false);
            _moving = true;
            Hashtable args = new Hashtable();
	        args.Add("name","showMenu");
	        args.Add("x",panelSize);
	        args.Add("time",0.5f);
	        args.Add("oncomplete","EnableOpenCloseButton");
	        iTween.MoveBy(this.gameObject,args);
        }
        else
        {
			iTween.StopByName("hideMenu");
			gameObject.GetComponent<RectTransform>().anchoredPosition = panelOriginalPosition;
            _moving = false;
			ShowPanel();
        }
    }

	private void EnableOpenCloseButton ()
	{
		SetActiveMenuButtons(true);
		_moving = false;
	}
	
	
	public void OpenSettingsMenu()	
	{
		// From the open menu this opens Settings. In any other state it advances onboarding.
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			UiController.Instance.ChangeState(GameState.Settings);
		}else{
			OnboardingController.Instance.NextState();
		}
	}
	
	public void EnableEditMode()
	{
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			// Edit mode is allowed only when the dirt percentage is exactly 0. Any algae shows a
			// popup instead.
			if(Tank.Instance.dirtyManager.DirtyPercentage == 0f)
			{
				UiController.Instance.ChangeState(GameState.FishTankEditable);
			}else{
				MessagePopup.Instance.Show("The tank is really dirty!\nPlease clean the algae first.",null);
			}
		}
	}
	
	public void EnableTankMode()
	{
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			UiController.Instance.ChangeState(GameState.FishTank);
		}
	}
	
	public void OpenEditItemsMenu()
	{
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			UiController.Instance.ChangeState(GameState.OnCategorySelection);
		}
	}
	
	
	public void ChallengeButtonClick()
	{
		if(UiController.Instance.State == GameState.OnboardingAllowChallenge){
			OnboardingController.Instance.NextState();
		}
		
	}
	
	public void OnFriendsButtonClick()
	{
		if(UiController.Instance.State == GameState.FishTankWithMenu){
			UiController.Instance.ChangeState(GameState.OnFriendsMenu);
		}
	}


	public void SetTankButtonInteractable(bool isAvailable){
		// The tank button can only be enabled when the saved game holds item 29 in the Special
		// category. Without that item it is forced off, whatever value is passed.
		if (SaveLoad.gameData.HasItem (29, ItemCategory.Special)) {
			tankButton.interactable = isAvailable;		
		}else{
			tankButton.interactable = false;		
		}
	}
	
}
