/*
 * Sets up the garage scene on start by applying the saved volume (0.5 by default), turning off
 * shadows on every light and opening the player menu, and offers button handlers that switch
 * between the store, garage and player menus or load scene 0.
 */
using UnityEngine;
using GMATools.Common;

public class GarageScene : MonoBehaviour 
{
	void Start () 
    {
		float vol = PlayerPrefs.GetFloat("volume", 0.5f);
		AudioListener.volume = vol;

		Light[] lights = FindObjectsOfType<Light>();
		for(int i = 0; i < lights.Length; i++)
		{
			lights[i].shadows = LightShadows.None;
		}

        MenuManager.Instance().ShowMenu("PlayerMenu", true, null, true, true);
	}
	

	void Update () 
    {

	}

    public void ShowStore()
    {
        MenuManager.Instance().ShowMenu("StoreMenu", true, null, true, true);
    }

    public void ShowGarage()
    {
        MenuManager.Instance().ShowMenu("GarageMenu", true, null, true, true);        
    }

    public void ShowPlayer()
    {
        MenuManager.Instance().ShowMenu("PlayerMenu", false, null, true, true);
    }

    public void Home()
    {
        Application.LoadLevel(0);
    }
}
