using UnityEngine;
using System.Collections.Generic;

public class CarManager : MonoBehaviour
{
	private static CarManager instance;
	/// <summary>
	/// Car prefabs, weakest first.
	/// </summary>
	public List<GMACar> cars = new List<GMACar>();

	public static CarManager Instance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject("CarManager");
			instance = go.AddComponent<CarManager>();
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

	public GMACar GetCar(string model)
	{
		return cars.Find(car => car.model == model);
	}

	/// <summary>
	/// One of the first difficulty cars: at least the first, at most all of them.
	/// </summary>
	public GMACar GetRandomCar(int difficulty)
	{
		if(cars.Count == 0)
			return null;
		return cars[Random.Range(0, Mathf.Clamp(difficulty, 1, cars.Count))];
	}
}
