/*
 * Base behaviour for placeable tank decorations. In edit mode a drag makes the object editable,
 * and FindReferencePosition moves it under the touch by raycasting. Contact with another item
 * turns it red and blocks placement. Place either commits the position to the saved game data or
 * puts the object back. The first commit creates a DecorativeData record, registers the object's
 * hidden and plant spots with SpotController and saves; Remove undoes the spots and the saved
 * record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Decorative : Item {
	public Renderer renderer;
	public List<Spot> hiddenSpots;
	public List<Spot> plantSpots;
	public float verticalOffset;
	public bool isPlaced;
	
	public bool IsFirstTime {
		get {
			return firstTime;
		}
	}
	
	/// <summary>
	/// Depth limit for the last floor hit: above 90, a touch that misses the floor snaps onto a
	/// DecorativeReference surface at floor height; at or below 90, it follows TankReference hits
	/// instead.
	/// </summary>
	protected const float mZlimit = 90;
	
	protected DecorativeData mData;
	protected bool mCanBePlaced = true;
	protected bool mIsInTheFloor;
	
	protected Color mMaterialColor;
	
	protected Transform mFloor;

	protected string mColorProperty;
	
	/// <summary>
	/// Starts above mZlimit, so the DecorativeReference branch is used until the floor has been hit
	/// once.
	/// </summary>
	protected float mLastZPoint = 1000;
	
	private bool firstTime = false;
	
	public virtual void Awake() {
		OnTouch += Touch;
		GetMaterial();
		// Keeps the original colour of _Emission when present, otherwise of _Color, so red and
		// green highlights can be undone later.
		if(mMaterial.HasProperty("_Emission")) {
			mColorProperty = "_Emission";
			mMaterialColor = mMaterial.GetColor(mColorProperty);
		}else {
			mColorProperty = "_Color";
			mMaterialColor = mMaterial.GetColor(mColorProperty);
		}
		
		mFloor = GameObject.FindGameObjectWithTag("Floor").GetComponent<Transform>();
	}
	
	public override void Place() {
		// While the object overlaps another item, a saved decoration goes back to its stored
		// position and colour, and an unsaved one is left where it is.
		if(mCanBePlaced) {
			if(mIsInTheFloor) {
				isPlaced = true;
				// A null mData means the decoration was never saved, so the record is created and
				// the spots registered only once; later moves only update the stored position.
				if(mData == null) {
					mData = SaveLoad.gameData.AddDecorative(id);
					UpdateDecorativeData();
					AddSpots();
				}else {
					UpdateDecorativeData();
				}

				SaveLoad.Save();
				SpotController.Instance.SetupFreeSpotsList();
				if(firstTime) {
					// StopCoroutine by name works because Blink was started by its name string;
					// the renderer is turned back on in case blinking stopped it mid-cycle.
					StopCoroutine("Blink");
					renderer.enabled = true;
					firstTime = false;
				}

			}else {
				// Released off the floor: a never-saved decoration is deleted, and a saved one
				// jumps back to its stored position.
				if(mData == null) {
					Remove();
				}else {
					gameObject.transform.position = new Vector3(mData.mPosX, mData.mPosY, mData.mPosZ);
					if(firstTime) {
						StopCoroutine("Blink");
						renderer.enabled = true;
						firstTime = false;
					}
				}
			}
		}else {
			if(mData != null) {
				isPlaced = true;
				gameObject.transform.position = new Vector3(mData.mPosX, mData.mPosY, mData.mPosZ);
				if(mMaterial != null) {
					mMaterial.SetColor(mColorProperty, mMaterialColor);
				}
			}
		}
		Utils.SetLayerRecursively(this.gameObject, "Default");
		IsEditable = false;
	}

	public override void DoubleTap() {
		if(UiController.Instance.State == GameState.FishTankEditable) {
			WarnThenRemove();
		}
	}
	
	public override void Drag() {
		if(UiController.Instance.State == GameState.FishTankEditable) {
			IsEditable = true;
			Utils.SetLayerRecursively(this.gameObject, "DraggableItem");
		}
	}
	
	public override void Load() {
		
	}
	
	public void Load(DecorativeData data) {
		// Restores a saved decoration; its spots are registered here because Place will not
		// register them again once mData is set.
		gameObject.transform.position = new Vector3(data.mPosX, data.mPosY, data.mPosZ);
		positionToRemove = -36;
		AddSpots();
		mData = data;
	}
	
	public void Touch() {
		
	}
	
	public override void FindReferencePosition(Vector3 touchPosition) {
		if(mFloor == null) {
			mFloor = GameObject.FindGameObjectWithTag("Floor").GetComponent<Transform>();
		}
		
		Ray ray = Camera.main.ScreenPointToRay(touchPosition);		
		RaycastHit[] hits;
		
		// RaycastAll returns every collider within 200 units, in no guaranteed order.
		hits = Physics.RaycastAll(ray.origin, ray.direction, 200.0f);
		
		
		foreach(RaycastHit item in hits) {
			// CheckFloor scans the whole hit array, not just item, so any floor hit ends the loop
			// on its first pass and the reference tags apply only when the ray misses the floor.
			// For example, a floor hit at z 50 sets mLastZPoint to 50, so later off-floor touches
			// follow TankReference.
			if(CheckFloor(hits)) {
				break;
			}			
			
			if(mLastZPoint > mZlimit) {
				if(item.collider.tag == "DecorativeReference") {
					// Height comes from the floor plus 0.5 and verticalOffset, not from the hit
					// point's y.
					transform.position = new Vector3(item.point.x, mFloor.position.y + 0.5f + verticalOffset, item.point.z);
					mIsInTheFloor = true;
				}
			}else {
				if(item.collider.tag == "TankReference") {
					transform.position = item.point;
					mIsInTheFloor = false;
				}
			}
		}
	}
	
	public bool CheckFloor(RaycastHit[] hits) {
		foreach(RaycastHit hit in hits) {
			if(hit.collider.tag == "Floor") {
				mLastZPoint = hit.point.z;
				transform.position = hit.point;
				mIsInTheFloor = true;
				return true;
			}
		}
		return false;
	}
	
	public void AddSpots() {
		foreach(Spot item in hiddenSpots) {
			SpotController.Instance.AddNewHiddenSpot(item);
		}
		foreach(Spot item in plantSpots) {
			SpotController.Instance.AddNewPlantSpot(item);
		}
	}
	
	public virtual void UpdateDecorativeData() {
		mData.mPosX = gameObject.transform.position.x;
		mData.mPosY = gameObject.transform.position.y;
		mData.mPosZ = gameObject.transform.position.z;
	}
	
	/// <summary>
	/// While being edited, touching an object tagged Item makes this decoration unplaceable and red
	/// until OnTriggerExit restores its colour.
	/// </summary>
	public void OnTriggerEnter(Collider other) {
		if(mIsEditable && other.tag == "Item") {
			mCanBePlaced = false;
			isPlaced = false;			
			mMaterial.SetColor(mColorProperty, Color.red);
		}
	}
	
	public void OnTriggerExit(Collider other) {
		if(mIsEditable && other.tag == "Item") {
			mCanBePlaced = true;
			if(mMaterial != null) {
				mMaterial.SetColor(mColorProperty, mMaterialColor);
			}
		}
	}
	
	private void GetMaterial() {
		if(GetComponent<Renderer>() == null) {
			// Falls back to the first child renderer when the root has none; .material gives this
			// object its own material instance, so tints stay on this decoration.
			mMaterial = GetComponentInChildren<Renderer>().material;
		}else {
			mMaterial = GetComponent<Renderer>().material;
		}
	}
	
	public void PlaceInCenter() {
		mIsEditable = true;
		// Only x moves, to the camera's x; the current height and depth are kept.
		transform.position = new Vector3(Tank.Instance.cameraPosition.position.x, transform.position.y, transform.position.z);
		StartCoroutine("Blink");
		firstTime = true;
	}
	
	/// <summary>
	/// Spots and the saved record are removed only for saved decorations, after which plants
	/// refresh their spot ids. The object is unregistered from ItemFactory and destroyed in every
	/// case.
	/// </summary>
	public override void Remove() {
		if(mData != null) {
			foreach(Spot item in hiddenSpots) {
				SpotController.Instance.RemoveHiddenSpot(item);
			}
			foreach(Spot item in plantSpots) {
				SpotController.Instance.RemovePlantSpot(item);
			}
			
			Plant[] plant = GameObject.FindObjectsOfType<Plant>();
			
			for(int i = 0; i < plant.Length; i++) {
				plant[i].UpdateSpotId();
			}
			
			SaveLoad.gameData.RemoveDecorative(mData);
			SaveLoad.Save();
			
		}
		DestroyObject();
	}
	
	public void DestroyObject() {
		ItemFactory.Instance.DestroyItem(gameObject.GetInstanceID());
		Destroy(gameObject);
	}
	
	IEnumerator WaitForTrigger() {
		yield return new WaitForSeconds(0.2f);
		Place();
	}
	
	public void SetPlantSpotsVisible(bool isVisible) {
		foreach(Spot item in plantSpots) {
			if(item.IsFree) {
				item.GetComponent<Renderer>().enabled = isVisible;
			}
		}
	}
	
	/// <summary>
	/// Turns green only when a plant spot is free; hiding always restores the original colour.
	/// </summary>
	public void HighLightObject(bool isVisible) {
		if(mMaterial != null) {
			if(isVisible) {
				if(HasPlantSpotAvailable()) {
					mMaterial.SetColor(mColorProperty, Color.green);
				}
			}else {
				mMaterial.SetColor(mColorProperty, mMaterialColor);
			}
		}
	}

	public bool HasPlantSpotAvailable() {
		foreach(Spot item in plantSpots) {
			if(item.IsFree) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Toggles the renderer every 0.2 seconds until Place stops it by name.
	/// </summary>
	IEnumerator Blink() {
		while(true) {
			renderer.enabled = false;
			yield return new WaitForSeconds(0.2f);
			renderer.enabled = true;
			yield return new WaitForSeconds(0.2f);
		}
	}
}
