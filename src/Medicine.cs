/*
 * The medicine the finger drags from the HUD. Let go over a sick fish it cures it and one medicine
 * is used; let go anywhere else it fails and nothing is used.
 */
using UnityEngine;

public class Medicine : Item
{
	private static Medicine instance = null;

	public static Medicine Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public override void Drag()
	{
		if (SaveLoad.gameData.medicineAmount <= 0)
		{
			MessagePopup.Instance.Show("You have no medicine left.");
			Done();
			return;
		}
		FindReferencePosition(Input.GetTouch(0).position);
		UiController.Instance.SetMedicineAvailable(false);
	}

	public override void Update()
	{
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began)
			{
				FindReferencePosition(touch.position);
			}
		}
	}

	public void Success()
	{
		SaveLoad.gameData.SetMedicine(-1);
		Mixpanel.SendEvent("FishCured");
		Done();
	}

	public void Failed()
	{
		Done();
	}

	private void Done()
	{
		instance = null;
		UiController.Instance.SetMedicineAvailable(true);
		SaveLoad.Save(false);
		Destroy(gameObject);
	}
}
