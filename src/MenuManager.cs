/*
 * Shows and hides menus by GameObject name, with one manager per scene taking the singleton slot
 * in Awake. ShowMenu walks all menus: every menu with the given name is set to show, and the
 * others are hidden only when hideOthers is set. With animate, each named menu's scale is tweened
 * from zero to one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GMATools.Common
{
	public class MenuManager : MonoBehaviour
	{
		private static MenuManager instance;
		/// <summary>
		/// Each menu's GameObject is named after the menu.
		/// </summary>
		public List<GameObject> menus = new List<GameObject>();

		public static MenuManager Instance()
		{
			if(instance == null)
			{
				GameObject go = new GameObject("MenuManager");
				instance = go.AddComponent<MenuManager>();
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
		/// animate scales the menu from zero to one over 0.3 s. No menu takes data.
		/// </summary>
		public void ShowMenu(string menuName, bool animate, object data, bool hideOthers, bool show)
		{
			for(int i = 0; i < menus.Count; i++)
			{
				GameObject menu = menus[i];
				if(menu.name != menuName)
				{
					if(hideOthers)
						menu.SetActive(false);
					continue;
				}

				menu.SetActive(show);
				if(animate)
				{
					menu.transform.localScale = Vector3.zero;
					Hashtable ht = new Hashtable();
					ht.Add("from", Vector3.zero);
					ht.Add("to", Vector3.one);
					ht.Add("time", 0.3f);
					ITweenHelper helper = ITweenHelper.Helper(ht);
					// The menu variable is new on each pass, so each callback scales its own menu.
					helper.vector3Callback = v => menu.transform.localScale = v;
					helper.RunVector3();
				}
			}
		}
	}
}
