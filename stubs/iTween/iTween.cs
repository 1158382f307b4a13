/*
 * Stand-in for the iTween animation library: MoveBy moves an object by the given x, y and z over
 * the given time, then sends the oncomplete message to it; StopByName stops a named tween where it
 * is, without completing it.
 */
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	string tweenName;
	Vector3 amount;
	float duration;
	float elapsed;
	string onComplete;

	static float Number(Hashtable args, string key)
	{
		return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : 0f;
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.tweenName = args.ContainsKey("name") ? (string)args["name"] : "";
		tween.amount = new Vector3(Number(args, "x"), Number(args, "y"), Number(args, "z"));
		tween.duration = args.ContainsKey("time") ? Number(args, "time") : 1f;
		tween.onComplete = args.ContainsKey("oncomplete") ? (string)args["oncomplete"] : null;
	}

	public static void StopByName(string name)
	{
		foreach (iTween tween in FindObjectsOfType<iTween>())
		{
			if (tween.tweenName == name) Destroy(tween);
		}
	}

	void Update()
	{
		float step = Mathf.Min(Time.deltaTime, duration - elapsed);
		elapsed += step;
		transform.position += duration > 0 ? amount * (step / duration) : amount;
		if (elapsed >= duration - 1e-5f)
		{
			Destroy(this);
			if (onComplete != null) gameObject.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
