/*
 * The tank: how dirty its glass is, and the food floating in it. The glass gets dirty in phases:
 * each phase of the algae data says after how many hours since the last cleaning the glass is how
 * many percent dirty. A living sucker fish (item 28) or a running filter keeps it clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tank : MonoBehaviour
{
	public const int SuckerFishId = 28;

	public DirtyManager dirtyManager;
	public Transform cameraPosition;
	public ParticleSystem splash;
	public bool mIsClean = true;
	public int deadFishies = 0;

	private class Phase
	{
		public int phase;
		public int hours;
		public float percentage;
	}

	private readonly List<Phase> phases = new List<Phase>();
	private readonly List<FoodParticle> foodParticles = new List<FoodParticle>();

	private static Tank instance = null;

	public static Tank Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<Tank>();
			}
			return instance;
		}
	}

	public void AddPhaseData(int phase, int timeSpan, float percentage)
	{
		phases.RemoveAll(p => p.phase == phase);
		phases.Add(new Phase { phase = phase, hours = timeSpan, percentage = percentage });
		phases.Sort((a, b) => a.hours.CompareTo(b.hours));
	}

	private bool KeptClean()
	{
		GameData data = SaveLoad.gameData;
		return data.fishes.Exists(f => f.id == SuckerFishId && f.mCurrentState != FishStates.Dead)
			|| data.decorativeItems.Exists(d => d.finishTime > DateTime.Now);
	}

	/// <summary>The last phase reached since the last cleaning; 0 when none is.</summary>
	private int DirtyLevel()
	{
		if (SaveLoad.gameData == null || KeptClean())
		{
			return 0;
		}
		double hours = (DateTime.Now - SaveLoad.gameData.tankData.mLastTimeCleaned).TotalHours;
		return phases.Count(p => p.hours <= hours);
	}

	public float CalculateDirtyPercentage()
	{
		int level = DirtyLevel();
		return level == 0 ? 0f : phases[level - 1].percentage;
	}

	public void Load()
	{
		SetDirty();
	}

	public void SetDirty()
	{
		int level = DirtyLevel();
		if (level == 0)
		{
			mIsClean = true;
			dirtyManager._dirtyPercentage = 0f;
			dirtyManager.layer.gameObject.SetActive(false);
			return;
		}
		mIsClean = false;
		dirtyManager.SetupLayers(level, phases[level - 1].percentage);
	}

	public void SetCleaned()
	{
		SaveLoad.gameData.tankData.mLastTimeCleaned = DateTime.Now;
		SaveLoad.Save();
		SetDirty();
	}

	public void AddFoodParticle(FoodParticle particle)
	{
		particle.IsActive = true;
		foodParticles.Add(particle);
	}

	public void RemoveParticle(FoodParticle particle)
	{
		foodParticles.Remove(particle);
		Destroy(particle.gameObject);
	}

	public bool IsFoodAvailable()
	{
		foodParticles.RemoveAll(p => p == null);
		return foodParticles.Count > 0;
	}

	/// <summary>The nearest food no fish chases yet, or the nearest of all when every piece is chased.</summary>
	public FoodParticle GetNearestFoodParticle(Vector3 position)
	{
		IsFoodAvailable();
		IEnumerable<FoodParticle> free = foodParticles.Where(p => !p.IsChased);
		return (free.Any() ? free : foodParticles).OrderBy(p => Vector3.Distance(position, p.transform.position)).FirstOrDefault();
	}

	public void PlaySplashAnimation(Vector3 position)
	{
		splash.transform.position = position;
		splash.Play();
	}
}
