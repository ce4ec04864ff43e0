/*
 * Keeps the player's owned cars in a list rebuilt from the PlayerPrefs keys PlayerCar0, PlayerCar1
 * and onward, stopping at the first missing or empty key. UpdateInfo fills the list and gives each
 * car a carID one above its key index, and Store writes the models back through that same
 * relation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Garage : MonoBehaviour 
{
    public List<GMACar> cars;

	void Start () 
    {
        Debug.Log("Garage start");
        UpdateInfo();
	}

    public void UpdateInfo()
    {
        Debug.Log("Garage update info");
        if (cars == null)
            cars = new List<GMACar>();
        cars.Clear();

        int carIndex = 0;
        string carModel = PlayerPrefs.GetString("PlayerCar" + carIndex, string.Empty);
        while (carModel != string.Empty)
        {
            carIndex++;
            // Models that CarManager does not return are skipped, but their key index is still
            // used up.
            GMACar car = CarManager.Instance().GetCar(carModel);
            if(car != null)
            {
                cars.Add(car);
                // carIndex was already incremented, so the car from PlayerCar0 gets carID 1.
                car.carID = carIndex;
            }

            carModel = PlayerPrefs.GetString("PlayerCar" + carIndex, string.Empty);
        }
    }

	void Update () 
    {
	
	}


    /// <summary>
    /// Writes each car's model under the key that UpdateInfo reads for its carID.
    /// </summary>
    public static void Store(Garage garage)
    {
        foreach (GMACar car in garage.cars)
        {
            PlayerPrefs.SetString("PlayerCar" + (car.carID - 1), car.model);
        }
    }
    
    public static Garage Restore()
    {
        Garage garage = new GameObject("Garage").AddComponent<Garage>();
        garage.UpdateInfo();
        return garage;
    }
}
