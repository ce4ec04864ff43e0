using UnityEngine;
using System.IO;

public class GMACar : MonoBehaviour
{
	public string model;
	public int carID;
	public Color color;
	public float steerHelper;
	public float baseEngineTorque;
	public float tireFactor;
	public int level;

	public void SetLevel(int level)
	{
		this.level = level;
	}

	/// <summary>
	/// Hands the tuning to the car's controller: each level adds 10% to the base engine torque.
	/// </summary>
	public void Apply()
	{
		RCCCarControllerV2 controller = GetComponent<RCCCarControllerV2>();
		controller.steerHelper = steerHelper;
		controller.tireFactor = tireFactor;
		controller.engineTorque = baseEngineTorque * (1f + 0.1f * level);
		GetComponent<Renderer>().material.color = color;
	}

	public void Store(string file)
	{
		using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(Application.persistentDataPath, file))))
		{
			writer.Write(carID);
			writer.Write(level);
			writer.Write(color.r);
			writer.Write(color.g);
			writer.Write(color.b);
			writer.Write(color.a);
		}
	}

	/// <summary>
	/// Without such a file the prefab's values are kept.
	/// </summary>
	public void Restore(string file)
	{
		string path = Path.Combine(Application.persistentDataPath, file);
		if (!File.Exists(path))
			return;
		using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
		{
			carID = reader.ReadInt32();
			level = reader.ReadInt32();
			color = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}
}
