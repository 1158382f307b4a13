/*
 * The store. It opens on its categories; choosing one shows that category's items with their
 * prices, the affordable ones enabled. RestoreStore goes back to the categories and refreshes
 * every item from the store data; Back leaves a category, or the store.
 */
using UnityEngine;

public class EditIemsPanel : MonoBehaviour
{
	public enum StoreItemCategory
	{
		Fish,
		Plants,
		Decorations,
		Specials,
		Supplies
	}

	public GameObject categoriesPanel;
	public IconPanelController[] iconPanels;

	private static EditIemsPanel instance = null;

	public static EditIemsPanel Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
	}

	public void SetStoreState(StoreItemCategory category)
	{
		categoriesPanel.SetActive(false);
		for (int i = 0; i < iconPanels.Length; i++)
		{
			iconPanels[i].gameObject.SetActive(i == (int)category);
		}
		iconPanels[(int)category].ResetStore();
	}

	public void RestoreStore()
	{
		foreach (IconPanelController panel in iconPanels)
		{
			panel.ResetStore();
			panel.gameObject.SetActive(false);
		}
		categoriesPanel.SetActive(true);
	}

	public void Back()
	{
		if (categoriesPanel.activeSelf)
		{
			UiController.Instance.ChangeState(GameState.FishTankWithMenu);
		}
		else
		{
			RestoreStore();
		}
	}
}
