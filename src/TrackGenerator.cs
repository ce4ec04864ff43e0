using UnityEngine;
using System;

public class TrackGenerator : MonoBehaviour
{
	/// <summary>
	/// Replaces the waypoints of the scene's container (made if there is none) with a closed loop
	/// around this generator, at a random radius at each point. The container keeps its list.
	/// </summary>
	public void Generate()
	{
		RCCAIWaypointsContainer container = FindObjectOfType<RCCAIWaypointsContainer>();
		if(container == null)
		{
			container = new GameObject("Waypoints").AddComponent<RCCAIWaypointsContainer>();
		}
		foreach(Transform waypoint in container.waypoints)
		{
			Destroy(waypoint.gameObject);
		}
		container.waypoints.Clear();

		int count = 20;
		for(int i = 0; i < count; i++)
		{
			double angle = 2 * Math.PI * i / count;
			float radius = UnityEngine.Random.Range(150f, 250f);
			Transform waypoint = new GameObject("Waypoint" + i).transform;
			waypoint.position = transform.position + new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle)) * radius;
			container.waypoints.Add(waypoint);
		}
	}
}
