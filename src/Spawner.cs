using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour
{
	public List<Transform> spawnPoints = new List<Transform>();
	private int next;

	/// <summary>
	/// Puts each car at the next spawn point, in order.
	/// </summary>
	public void Spawn(RCCCarControllerV2 car)
	{
		Transform point = spawnPoints[next % spawnPoints.Count];
		next++;
		car.transform.position = point.position;
		car.transform.rotation = point.rotation;
	}
}
