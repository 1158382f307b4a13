/*
 * Base behaviour for placeable tank items. While IsEditable, a single-finger drag moves the item
 * onto the TankReference surface, and lifting the finger places it or, below positionToRemove,
 * calls DoubleTap; subclasses fill in Place, Remove, DoubleTap, Drag and Load. Removal takes two
 * steps: WarnThenRemove tints the material red and asks for confirmation, then PopupCallback
 * restores the colour and removes the item on yes.
 */
using UnityEngine;
using System;

public class Item : MonoBehaviour {

	protected bool mIsEditable = false;
	protected int mPrice;
	public int id;
	public ItemCategory category;
	public bool canPlaceOver = false;

	public float positionToRemove = -36f;

	public event Action OnTouch;

	public bool IsEditable {
		get {
			return mIsEditable;
		}
		set {
			mIsEditable = value;
		}
	}

	public int Price {
		get {
			return mPrice;
		}
		set {
			mPrice = value;
		}
	}

	private Color mCachedColor;
	private string mColorName;
	protected Material mMaterial;

	/// <summary>
	/// Caches the material, property name and colour that PopupCallback later restores, so the two
	/// must run in this order.
	/// </summary>
	public void WarnThenRemove() {
		mMaterial = GetMaterial ();

		if (mMaterial != null) {
			mColorName = GetColorName(mMaterial);
			mCachedColor = mMaterial.GetColor (mColorName);
			mMaterial.SetColor (mColorName, Color.red);
		}


		ConfirmationPopupMessage.Instance.Show ("Are you sure you want to remove this item?", PopupCallback, false);
	}

	public void PopupCallback( bool yesOrNo ) {

		if (mMaterial != null) {
			mMaterial.SetColor (mColorName, mCachedColor);
		}

		if (yesOrNo) {
			Remove ();
		}
	}

	/// <summary>
	/// Falls back to the first child Renderer when this object has none.
	/// </summary>
	private Material GetMaterial () {
		Material mat = null;
		if (GetComponent<Renderer>() == null) {
			mat = GetComponentInChildren<Renderer>().material;
		} else {
			mat = GetComponent<Renderer>().material;
		}
		return mat;
	}

	private string GetColorName(Material mat) {
		return mat.HasProperty("_Emission") ? "_Emission" : "_Color";
	}

	public virtual void FindReferencePosition( Vector3 touchPosition ) {
		RaycastHit[] hits;
		Ray ray = Camera.main.ScreenPointToRay( touchPosition );

		hits = Physics.RaycastAll (ray.origin, ray.direction, 200);

		// Each TankReference hit moves the item, so the last such hit in the returned array
		// decides its position.
		foreach (RaycastHit hit in hits) {
            if (hit.collider.tag == "TankReference") {
				transform.position = hit.point;
			} 
		}
    }

	public virtual void Place() {

	}

	public virtual void Remove() {

	}


	public virtual void DoubleTap() {
	}

	public virtual void Drag() {
	}

	public void TouchItem() {
		if (OnTouch != null)
			OnTouch ();
	}



	public virtual void Load() {
	}

	public virtual void Update() {
		if (IsEditable) {
			if( Input.touchCount == 1) {
				Touch temp = Input.GetTouch(0);

				if (temp.phase == TouchPhase.Moved) {
					// get the touch position from the screen touch to world point
					FindReferencePosition(temp.position);
				} else if (temp.phase == TouchPhase.Ended) {
					
					if( transform.position.y < positionToRemove ) {
						DoubleTap();
					} else {
						Place ();
					}


				} 
			}
		}
	}
}
