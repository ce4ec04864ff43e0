// Stand-in for the bought tween add-on (iTween): ValueTo alone, linear. Each frame it moves a float,
// Vector3 or Color from "from" to "to" over "time" seconds and sends the value to "onupdate" on
// "onupdatetarget"; at the end it sends the last value, then "oncomplete", and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Hashtable args;
	private float elapsed;

	public static void ValueTo(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / Convert.ToSingle(args["time"]));
		object from = args["from"], to = args["to"], value;
		if (from is Vector3 v)
			value = Vector3.Lerp(v, (Vector3)to, t);
		else if (from is Color c)
			value = Color.Lerp(c, (Color)to, t);
		else
			value = Mathf.Lerp(Convert.ToSingle(from), Convert.ToSingle(to), t);
		Send("onupdate", value);
		if (t < 1)
			return;
		Send("oncomplete", null);
		Destroy(this);
	}

	private void Send(string hook, object value)
	{
		if (args.Contains(hook))
			((GameObject)(args[hook + "target"] ?? gameObject)).SendMessage((string)args[hook], value);
	}
}
