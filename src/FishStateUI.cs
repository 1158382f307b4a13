/*
 * The bubble over a touched fish: its state and health, in the colour of the first StatusColor
 * whose state and health range fit. It follows the fish and hides after a few seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FishStateUI : MonoBehaviour
{
	public GameObject panel;
	public Text stateText;
	public Image background;
	public StatusColor[] statusColors;
	public float showSeconds = 3f;
	public Vector3 offset = new Vector3(0, 80, 0);

	private GameObject target;

	private static FishStateUI instance = null;

	public static FishStateUI Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<FishStateUI>();
			}
			return instance;
		}
	}

	public void ShowState(GameObject fish, FishStates state, float percentage)
	{
		target = fish;
		stateText.text = state + " " + Mathf.RoundToInt(percentage) + "%";
		foreach (StatusColor status in statusColors)
		{
			if (status.state == state && percentage >= status.minPercentage && percentage <= status.maxPercentage)
			{
				background.color = status.color;
				break;
			}
		}
		panel.SetActive(true);
		Follow();
		StopCoroutine("Hide");
		StartCoroutine("Hide");
	}

	void Update()
	{
		Follow();
	}

	private void Follow()
	{
		if (target != null && panel.activeSelf)
		{
			panel.transform.position = Camera.main.WorldToScreenPoint(target.transform.position) + offset;
		}
	}

	IEnumerator Hide()
	{
		yield return new WaitForSeconds(showSeconds);
		panel.SetActive(false);
	}
}
