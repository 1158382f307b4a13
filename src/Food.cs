/*
 * Draggable food item. While a single touch moves, it tracks the touch and keeps its emitter
 * dropping food. When the touch ends or food runs out, it stops the emitter, re-enables food in
 * the UI, saves, sends a "FishFed" analytics event and destroys itself.
 */
using UnityEngine;

public class Food : Item
{
	public FoodEmitter emitter;

	/// <summary>
	/// Moves to the touch's screen position. Calling Emit every drag is harmless, because the
	/// emitter ignores Emit while it is already emitting.
	/// </summary>
	public override void Drag ()
	{
		transform.position = Input.GetTouch (0).position; 
		if (SaveLoad.gameData != null) {
				emitter.Emit (); 
				UiController.Instance.SetFoodAvailable (false); 
		} else {
				Debug.Log ("game data was null"); 
		}
	}
	
	public void StopEmitting ()
	{
		emitter.StopEmitting ();
		UiController.Instance.SetFoodAvailable (true);
		SaveLoad.Save (false);
		Mixpanel.SendEvent ("FishFed");
		DestroyObject ();
	}
	
	public override void Update ()
	{
				if (Input.touchCount == 1) {
						Touch touch = Input.GetTouch (0);
						if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Began) {
								FindReferencePosition (touch.position);
						} else if (touch.phase == TouchPhase.Ended) {
								StopEmitting ();
								return;
						}
				}
				// Checked every frame, even without a touch, so running out of food ends feeding
				// at once.
				if (SaveLoad.gameData.foodAmount == 0) {
						StopEmitting ();
				}
		}
		
		public void DestroyObject ()
		{
		Destroy (gameObject);
		}
}
