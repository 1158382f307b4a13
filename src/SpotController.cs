/*
 * The places fish swim to (spots), hide in (hidden spots, in caves of decorations) and plants grow
 * on (plant spots, on the floor and on decorations). A spot is taken by the item that goes there
 * and freed when it leaves; spots covered by a decoration are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpotController : MonoBehaviour
{
	public List<Spot> spots = new List<Spot>();
	public List<Spot> hiddenSpots = new List<Spot>();
	public List<Spot> plantSpots = new List<Spot>();

	private List<Spot> freeSpots = new List<Spot>();

	private static SpotController instance = null;

	public static SpotController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<SpotController>();
			}
			return instance;
		}
	}

	void Awake()
	{
		SetupFreeSpotsList();
	}

	public void SetupFreeSpotsList()
	{
		freeSpots = spots.Where(s => s != null && !s.IsInactive).ToList();
	}

	private static Spot Pick(List<Spot> from)
	{
		List<Spot> free = from.Where(s => s != null && s.IsFree && !s.IsInactive).ToList();
		return free.Count == 0 ? null : free[Random.Range(0, free.Count)];
	}

	/// <summary>A free spot to swim to; when all are taken, any open one, so a swimmer always has a place.</summary>
	public Spot GetFreeSpot()
	{
		Spot spot = Pick(freeSpots);
		if (spot == null && freeSpots.Count > 0)
		{
			spot = freeSpots[Random.Range(0, freeSpots.Count)];
		}
		return spot;
	}

	public Spot GetFreeHiddenSpot()
	{
		return Pick(hiddenSpots);
	}

	public Spot GetFreePlantSpot()
	{
		return Pick(plantSpots);
	}

	public void SetSpotFree(Spot spot)
	{
		spot.SetFree();
	}

	public void SetHiddenSpotFree(Spot spot)
	{
		spot.SetFree();
	}

	public void AddNewHiddenSpot(Spot spot)
	{
		if (!hiddenSpots.Contains(spot))
		{
			hiddenSpots.Add(spot);
		}
	}

	public void AddNewPlantSpot(Spot spot)
	{
		if (!plantSpots.Contains(spot))
		{
			plantSpots.Add(spot);
		}
	}

	public void RemoveHiddenSpot(Spot spot)
	{
		hiddenSpots.Remove(spot);
	}

	public void RemovePlantSpot(Spot spot)
	{
		plantSpots.Remove(spot);
	}
}
