/*
 * A plant whose bulbs are food: tapped when grown, it gives food and starts growing again.
 */
using System;

public class Bulbs : Plant
{
	public int foodAmount = 5;

	public void GetFood()
	{
		if (mData == null || mData.mState != PlantStates.Grown)
		{
			return;
		}
		SaveLoad.gameData.SetFood(foodAmount);
		mData.mLastUpdate = DateTime.Now;
		Grow();
		SaveLoad.Save();
	}
}
