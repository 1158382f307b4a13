/*
 * A plant in the tank. It grows from a seed through its stages in totalGrowTime (from the store
 * data), counted from when it was planted, and takes a plant spot on the floor or on a decoration.
 * In the editable tank it can be moved to another free spot, or dropped on the floor, and removed.
 */
using System;
using System.Linq;
using UnityEngine;

public class Plant : Item
{
	public float totalGrowTime;
	public float snapDistance = 10f;

	protected PlantData mData;
	private Spot mSpot;
	private Vector3 grownScale;
	private bool firstTime = false;

	private static readonly int lastStage = Enum.GetValues(typeof(PlantStates)).Length - 1;

	public bool IsFirstTime
	{
		get { return firstTime; }
	}

	void Awake()
	{
		grownScale = transform.localScale;
	}

	private float StageTime
	{
		get { return totalGrowTime / lastStage; }
	}

	public void Load(PlantData data)
	{
		mData = data;
		positionToRemove = -36;
		transform.position = new Vector3(data.mPosX, data.mPosY, data.mPosZ);
		if (!data.mIsPlacedAtTheFlor)
		{
			TakeSpot(SpotController.Instance.plantSpots.FirstOrDefault(s => s.IsFree && Vector3.Distance(s.transform.position, transform.position) < 0.5f));
		}
		Grow();
	}

	/// <summary>Planting a bought plant: it goes to a free plant spot, or onto the floor when none is free.</summary>
	public void GetAFreeSpot()
	{
		mData = SaveLoad.gameData.AddPlant(id);
		Spot spot = SpotController.Instance.GetFreePlantSpot();
		if (spot != null)
		{
			TakeSpot(spot);
		}
		else
		{
			DropToFloor();
		}
		firstTime = false;
		Grow();
		Save();
	}

	private void TakeSpot(Spot spot)
	{
		if (mSpot != null)
		{
			mSpot.SetFree();
		}
		mSpot = spot;
		if (spot == null)
		{
			return;
		}
		spot.SetOcuppied(this);
		transform.position = spot.transform.position;
		mData.mIsPlacedAtTheFlor = false;
		mData.mSpotId = SpotController.Instance.plantSpots.IndexOf(spot);
	}

	private void DropToFloor()
	{
		GameObject floor = GameObject.FindGameObjectWithTag("Floor");
		transform.position = new Vector3(transform.position.x, floor.transform.position.y, Mathf.Max(transform.position.z, floor.transform.position.z));
		mData.mIsPlacedAtTheFlor = true;
		mData.mSpotId = -1;
	}

	private void Save()
	{
		mData.mPosX = transform.position.x;
		mData.mPosY = transform.position.y;
		mData.mPosZ = transform.position.z;
		SaveLoad.Save();
	}

	public void Grow()
	{
		if (mData == null)
		{
			return;
		}
		double elapsed = (DateTime.Now - mData.mLastUpdate).TotalSeconds;
		int stage = StageTime <= 0 ? lastStage : Mathf.Min(lastStage, (int)(elapsed / StageTime));
		mData.mState = (PlantStates)stage;
		transform.localScale = grownScale * (0.4f + 0.6f * stage / lastStage);
	}

	public void DebugGrow()
	{
		if (mData != null)
		{
			mData.mLastUpdate = mData.mLastUpdate.AddSeconds(-StageTime);
			Grow();
			SaveLoad.Save();
		}
	}

	public void Shake()
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("OnShake");
		}
	}

	/// <summary>After plant spots went away with a decoration: a plant whose spot is gone drops to the floor.</summary>
	public void UpdateSpotId()
	{
		if (mData == null || mSpot == null)
		{
			return;
		}
		if (SpotController.Instance.plantSpots.Contains(mSpot))
		{
			mData.mSpotId = SpotController.Instance.plantSpots.IndexOf(mSpot);
		}
		else
		{
			mSpot = null;
			DropToFloor();
		}
		Save();
	}

	public override void Drag()
	{
		if (UiController.Instance.State == GameState.FishTankEditable)
		{
			IsEditable = true;
		}
	}

	/// <summary>A dragged plant goes to the plant spot under the finger, else it follows the floor as decorations do.</summary>
	public override void FindReferencePosition(Vector3 touchPosition)
	{
		RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(touchPosition), 200f);
		Spot spot = hits.Select(h => h.collider.GetComponent<Spot>()).FirstOrDefault(s => SpotController.Instance.plantSpots.Contains(s));
		RaycastHit floor = hits.FirstOrDefault(h => h.collider.tag == "Floor");
		if (spot != null)
		{
			transform.position = spot.transform.position;
		}
		else if (floor.collider != null)
		{
			transform.position = floor.point;
		}
		else
		{
			base.FindReferencePosition(touchPosition);
		}
	}

	public override void Place()
	{
		IsEditable = false;
		if (mData == null)
		{
			return;
		}
		Spot nearest = SpotController.Instance.plantSpots
			.Where(s => (s.IsFree || s == mSpot) && !s.IsInactive)
			.OrderBy(s => Vector3.Distance(s.transform.position, transform.position))
			.FirstOrDefault();
		if (nearest != null && Vector3.Distance(nearest.transform.position, transform.position) < snapDistance)
		{
			TakeSpot(nearest);
		}
		else
		{
			TakeSpot(null);
			DropToFloor();
		}
		Save();
	}

	public override void DoubleTap()
	{
		if (UiController.Instance.State == GameState.FishTankEditable)
		{
			WarnThenRemove();
		}
	}

	public override void Remove()
	{
		if (mSpot != null)
		{
			mSpot.SetFree();
		}
		if (mData != null)
		{
			SaveLoad.gameData.RemovePlant(mData);
			SaveLoad.Save();
		}
		ItemFactory.Instance.DestroyItem(gameObject.GetInstanceID());
		Destroy(gameObject);
	}
}
