/*
 * Runs an iTween ValueTo on its own temporary GameObject and passes each interpolated float,
 * Vector3 or colour to a C# delegate instead of a named method. Helper creates the object and
 * stores the option table; the caller sets the matching callback and then calls one Run method,
 * which replaces any update and completion hooks in the table with the helper's own. When the
 * tween completes, DestroyOnFinish removes the optional toDestroy object and then the helper
 * itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class ITweenHelper : MonoBehaviour
{
	public delegate void FloatCallback(float p);
	public delegate void Vector3Callback(Vector3 v);
	public delegate void ColorCallback(Color c);

	public FloatCallback floatCallback;
	public Vector3Callback vector3Callback;
	public ColorCallback colorCallback;
	/// <summary>
	/// The Run methods change this table in place, so the table given to Helper is also changed for
	/// its caller.
	/// </summary>
	public Hashtable ht;

	public GameObject toDestroy;

	public static ITweenHelper Helper(Hashtable ht, GameObject todestroy = null)
	{
		GameObject go = new GameObject("ITweenHelper");
		ITweenHelper helper = go.AddComponent<ITweenHelper>();
		helper.ht = ht;
		helper.toDestroy = todestroy;
		return helper;
	}

	public void RunFloat()
	{
		if(ht.Contains("onupdate"))
			ht.Remove("onupdate");
		if(ht.Contains("onupdatetarget"))
			ht.Remove("onupdatetarget");
		if(ht.Contains("oncomplete"))
			ht.Remove("oncomplete");
		if(ht.Contains("oncompletetarget"))
			ht.Remove("oncompletetarget");
		
		// iTween calls these handlers by method name on the target object, so the strings must
		// match the methods below.
		ht.Add("onupdatetarget", gameObject);
		ht.Add("onupdate", "OnFloatUpdate");
		ht.Add("oncompletetarget", gameObject);
		ht.Add("oncomplete", "DestroyOnFinish");
		
		iTween.ValueTo(gameObject, ht);
	}

	public void RunVector3()
	{
		if(ht.Contains("onupdate"))
			ht.Remove("onupdate");
		if(ht.Contains("onupdatetarget"))
			ht.Remove("onupdatetarget");
		if(ht.Contains("oncomplete"))
			ht.Remove("oncomplete");
		if(ht.Contains("oncompletetarget"))
			ht.Remove("oncompletetarget");
		
		ht.Add("onupdatetarget", gameObject);
		ht.Add("onupdate", "OnVector3Update");
		ht.Add("oncompletetarget", gameObject);
		ht.Add("oncomplete", "DestroyOnFinish");

		iTween.ValueTo(gameObject, ht);
	}

	public void RunColor()
	{
		if(ht.Contains("onupdate"))
			ht.Remove("onupdate");
		if(ht.Contains("onupdatetarget"))
			ht.Remove("onupdatetarget");
		if(ht.Contains("oncomplete"))
			ht.Remove("oncomplete");
		if(ht.Contains("oncompletetarget"))
			ht.Remove("oncompletetarget");
		
		ht.Add("onupdatetarget", gameObject);
		ht.Add("onupdate", "OnColorUpdate");
		ht.Add("oncompletetarget", gameObject);
		ht.Add("oncomplete", "DestroyOnFinish");
		
		iTween.ValueTo(gameObject, ht);
	}

	public void DestroyOnFinish()
	{
		if(toDestroy != null)
		{
			Destroy(toDestroy);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Updates are dropped when no callback is set.
	/// </summary>
	public void OnFloatUpdate(float p)
	{
		if(floatCallback != null)
		{
			floatCallback(p);
		}
	}

	public void OnVector3Update(Vector3 v)
	{
		if(vector3Callback != null)
		{
			vector3Callback(v);
		}
	}

	public void OnColorUpdate(Color c)
	{
		if(colorCallback != null)
		{
			colorCallback(c);
		}
	}
}
