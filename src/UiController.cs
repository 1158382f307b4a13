/*
 * The tank screen's state machine. ChangeState shows the panels and menus of the new state and
 * hides the others, and starts what the state needs: the side menu slides in or out, the store
 * opens on its categories, the friend lists load. The HUD's labels and buttons are set through it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the current GameState and, on each change, toggles the panels for that state and runs
/// one-time loads on entering a state. A flag follows the side menu, so ShowPanel or HidePanel runs
/// only when the menu must change. HUD text and button interactivity are set through small methods.
/// Money can also be shown counting up over about one second by a coroutine.
/// </summary>
public class UiController : MonoBehaviour
{
	public HudPanel hudPanel;
	public GameObject tankReference;
	public FishTankMenu fishTankMenu;
	public GameObject settingsPanel;
	public GameObject backgroundSelectPanel;
	public EditIemsPanel editItemsPanel;
	public GameObject friendsMenuPanel;
	public FriendsHookupController hookupController;
	public FriendListController friendListController;
	public GameObject editModePanel;
	public Button editDoneButton;

	/// <summary>
	/// Starts in FishTank, and Start applies it with FishTank as the old state, so no entry load
	/// runs at startup.
	/// </summary>
	private GameState state = GameState.FishTank;
	private bool menuOpen = false;
	/// <summary>
	/// The value the money label settles on; each count-up starts from it.
	/// </summary>
	private int shownMoney = 0;

	private static UiController instance = null;

	public static UiController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<UiController>();
			}
			return instance;
		}
	}

	public GameState State
	{
		get { return state; }
	}

	void Awake()
	{
		editDoneButton.onClick.AddListener(() => ChangeState(GameState.FishTank));
	}

	void Start()
	{
		ShowPanels(GameState.FishTank);
	}

	public void ChangeState(GameState newState)
	{
		GameState oldState = state;
		state = newState;
		Debug.Log("State: " + newState);
		// The old state lets ShowPanels tell entering a state from staying in it: changing to
		// OnHookUpMenu while already there does not reload the friends.
		ShowPanels(oldState);
	}

	private void ShowPanels(GameState oldState)
	{
		settingsPanel.SetActive(state == GameState.Settings);
		backgroundSelectPanel.SetActive(state == GameState.TankBackgroundSelect);
		friendsMenuPanel.SetActive(state == GameState.OnFriendsMenu);
		editModePanel.SetActive(state == GameState.FishTankEditable);
		editItemsPanel.gameObject.SetActive(state == GameState.OnCategorySelection);

		// Setting the same state again leaves the store as it is; only entering the state restores
		// it.
		if (state == GameState.OnCategorySelection && oldState != GameState.OnCategorySelection)
		{
			editItemsPanel.RestoreStore();
		}
		if (state == GameState.OnHookUpMenu && oldState != GameState.OnHookUpMenu)
		{
			hookupController.LoadFriends();
		}
		if (state == GameState.OnFriendListMenu && oldState != GameState.OnFriendListMenu)
		{
			friendListController.LoadFriends();
		}

		// The side menu is open in FishTankWithMenu and in the onboarding challenge step; any
		// other state closes it.
		bool menu = state == GameState.FishTankWithMenu || state == GameState.OnboardingAllowChallenge;
		if (menu && !menuOpen)
		{
			fishTankMenu.ShowPanel();
		}
		else if (!menu && menuOpen)
		{
			fishTankMenu.HidePanel();
		}
		menuOpen = menu;
	}

	public void UpdateMoneyLabels(int money)
	{
		// Stopping a running count-up first keeps it from writing older values over this one.
		StopCoroutine("CountUp");
		shownMoney = money;
		hudPanel.moneyLabel.text = money.ToString();
	}

	public void CountUpMoneyLabel(int money)
	{
		StopCoroutine("CountUp");
		StartCoroutine("CountUp", money);
	}

	IEnumerator CountUp(int money)
	{
		int from = shownMoney;
		// t grows by frame time, so the count lasts about one second at any frame rate; counting
		// from 100 to 200, the label reads 150 at t 0.5.
		for (float t = 0f; t < 1f; t += Time.deltaTime)
		{
			hudPanel.moneyLabel.text = Mathf.RoundToInt(Mathf.Lerp(from, money, t)).ToString();
			yield return null;
		}
		// The loop stops before t reaches 1, so the exact final value is set here and recorded as
		// shown.
		UpdateMoneyLabels(money);
	}

	public void UpdateFoodLabel(int food)
	{
		hudPanel.foodLabel.text = food.ToString();
	}

	public void UpdateMedicineLabel(int medicine)
	{
		hudPanel.medicineLabel.text = medicine.ToString();
	}

	public void SetTankButtonAvailable(bool isAvailable)
	{
		fishTankMenu.SetTankButtonInteractable(isAvailable);
	}

	public void SetFoodAvailable(bool isAvailable)
	{
		hudPanel.foodButton.interactable = isAvailable;
	}

	public void SetMedicineAvailable(bool isAvailable)
	{
		hudPanel.medicineButton.interactable = isAvailable;
	}
}
