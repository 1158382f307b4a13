/*
 * Watches the algae layer as the finger wipes it: once enough of it is clear, the tank is clean.
 */
using ixbeZa;
using UnityEngine;

public class Dirty : MonoBehaviour
{
	public float cleanThreshold = 0.9f;

	private MobilePaint paint;
	private bool cleaned = false;

	private static Dirty instance = null;

	public static Dirty Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
		paint = GetComponent<MobilePaint>();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Reset()
	{
		cleaned = false;
	}

	void Update()
	{
		if (!cleaned && paint.ClearedFraction() >= cleanThreshold)
		{
			CleanTank();
		}
	}

	public void CleanTank()
	{
		cleaned = true;
		Tank.Instance.dirtyManager.LayerCelaned();
	}
}
