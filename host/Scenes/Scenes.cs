using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>The scenes of the build, in build order: the boot scene (index 0), "Intro", "Menu" and the level scenes
/// that the Levels table names.</summary>
public static class Scenes
{
	public static void Register(GameHost host)
	{
		Engine.RegisterScene("Boot", BootScene.Build);
		Engine.RegisterScene("Intro", IntroScene.Build);
		Engine.RegisterScene("Menu", MenuScene.Build);
		foreach (string level in LevelFiles())
		{
			string name = level;
			Engine.RegisterScene(name, () => LevelScene.Build(name));
		}
		MenuScene.RegisterPrefabs();
		LevelScene.RegisterPrefabs();
		ListProducts();
	}

	/// <summary>The app store's listing of the game's real-money products (Products rows with PaymentTypeID 2), with
	/// their prices and titles: the store (Store.Init) opens only when the listing has some of them.</summary>
	static void ListProducts()
	{
		Read("SELECT ProductID, ItemPrice, ItemName FROM Products WHERE PaymentTypeID = 2", reader =>
			Billing.AddProduct(reader.GetString(0), reader.GetFloat(1).ToString("$0.00", System.Globalization.CultureInfo.InvariantCulture), reader.GetString(2)));
	}

	/// <summary>The level scenes: Levels.LevelFile of the content DB in StreamingAssets.</summary>
	static List<string> LevelFiles()
	{
		List<string> files = new List<string>();
		Read("SELECT LevelFile FROM Levels ORDER BY LevelOrder", reader => files.Add(reader.GetString(0)));
		return files;
	}

	/// <summary>Reads each row of a query of the content DB in StreamingAssets.</summary>
	static void Read(string query, System.Action<SqliteDataReader> row)
	{
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, "data.dat");
		using (SqliteConnection connection = new SqliteConnection("URI=file:" + path))
		{
			connection.Open();
			using (SqliteCommand command = new SqliteCommand(query, connection))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
					row(reader);
			}
		}
	}

	/// <summary>A new object in the scene, under a parent if one is given.</summary>
	public static GameObject Add(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Add(name, parent).AddComponent<T>();
	}
}
