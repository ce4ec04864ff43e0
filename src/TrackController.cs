using UnityEngine;
using GMATools.Common;

public class TrackController : MonoBehaviour
{
	private static TrackController instance;
	private Vector3[] points = new Vector3[0];
	private int step;
	private int radius;

	public static TrackController Instance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject("TrackController");
			instance = go.AddComponent<TrackController>();
		}
		return instance;
	}

	void Awake()
	{
		if(instance != null)
		{
			DestroyImmediate(this);
		}
		else
		{
			instance = this;
		}
	}

	/// <summary>
	/// The track becomes count evenly spaced points along the closed loop through pts.
	/// </summary>
	public void Set(Vector3[] pts, int count)
	{
		float length = 0;
		for(int i = 0; i < pts.Length; i++)
		{
			length += Vector3.Distance(pts[i], pts[(i + 1) % pts.Length]);
		}

		points = new Vector3[count];
		int segment = 0;
		float segmentStart = 0;
		for(int i = 0; i < count; i++)
		{
			float at = length * i / count;
			float segmentLength = Vector3.Distance(pts[segment], pts[(segment + 1) % pts.Length]);
			while(segment < pts.Length - 1 && at > segmentStart + segmentLength)
			{
				segmentStart += segmentLength;
				segment++;
				segmentLength = Vector3.Distance(pts[segment], pts[(segment + 1) % pts.Length]);
			}
			points[i] = Vector3.Lerp(pts[segment], pts[(segment + 1) % pts.Length], (at - segmentStart) / segmentLength);
		}
	}

	/// <summary>
	/// A checkpoint at every step-th track point, reached within radius.
	/// </summary>
	public void CreateCheckPoints(int step, int radius)
	{
		this.step = step;
		this.radius = radius;
	}

	public void CreateMinimap(int height)
	{
		Vector3[] raised = new Vector3[points.Length];
		for(int i = 0; i < points.Length; i++)
		{
			raised[i] = points[i] + new Vector3(0, height, 0);
		}
		LineRenderer line = new GameObject("Minimap").AddComponent<LineRenderer>();
		line.positionCount = raised.Length;
		line.SetPositions(raised);
	}

	/// <summary>
	/// A driver within radius of its next checkpoint passes it; passing point 0 triggers
	/// OnFinishCrossed first, while the driver still holds its previous checkpoint.
	/// </summary>
	void Update()
	{
		if(step <= 0)
			return;

		GMADriver[] drivers = FindObjectsOfType<GMADriver>();
		for(int i = 0; i < drivers.Length; i++)
		{
			GMADriver driver = drivers[i];
			int next = (driver.checkpoint + step) % points.Length;
			if((driver.transform.position - points[next]).sqrMagnitude <= radius * radius)
			{
				if(next == 0)
				{
					EventManager.Instance().TriggerEvent("OnFinishCrossed", driver);
				}
				driver.checkpoint = next;
			}
			driver.progress = driver.lap * points.Length + driver.checkpoint;
		}
	}
}
