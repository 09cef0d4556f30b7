using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program for a test as a new process would: the game's and the stand-ins' statics
/// back to their first values, a fresh engine, Player's scenes, scene 0.
/// </summary>
public static class TestGame
{
	static readonly List<KeyValuePair<FieldInfo, object>> firstValues = Snapshot();

	/// <summary>A new start with an empty save folder (or the given one, to start again on a save).</summary>
	public static PlayerConsole Start(string dataDir = null)
	{
		foreach (var pair in firstValues)
			Restore(pair.Key, pair.Value);
		PreviewLabs.PlayerPrefs.Reset();
		if (dataDir == null)
			dataDir = NewDataDir();
		return PlayerConsole.Boot(dataDir);
	}

	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Starts and waits on the main menu.</summary>
	public static PlayerConsole ToMainMenu(string dataDir = null)
	{
		PlayerConsole console = Start(dataDir);
		console.Execute("wait 3");
		return console;
	}

	/// <summary>Starts a run from the main menu.</summary>
	public static PlayerConsole ToRun(string dataDir = null)
	{
		PlayerConsole console = ToMainMenu(dataDir);
		console.Execute("tap OnPlayNowPressed");
		return console;
	}

	/// <summary>
	/// Runs for the given seconds (or until the condition holds), swiping the right way at each
	/// corner or intersection the hero reaches (left at a left corner, or at an intersection where
	/// leftAtIntersection says so; right otherwise), as a player who knows the way would.
	/// eachFrame runs before each frame.
	/// </summary>
	public static void RunTurning(PlayerConsole console, float seconds, Action eachFrame = null, Func<bool> until = null, Func<bool> leftAtIntersection = null)
	{
		PlatformPiece corner = null;
		Adventurer.PlatformEventHandler onTurn = piece => corner = piece;
		Adventurer.enterTurnTrigger += onTurn;
		try
		{
			for (float t = 0; t < seconds && (until == null || !until()); t += 1 / 60f)
			{
				if (eachFrame != null)
					eachFrame();
				Host.Step();
				if (corner != null)
				{
					bool left = corner.PieceType == PlatformPiece.PlatformType.CornerLeft
						|| (corner.PieceType == PlatformPiece.PlatformType.Intersection && leftAtIntersection != null && leftAtIntersection());
					console.Execute(left ? "swipe left" : "swipe right");
					corner = null;
				}
			}
		}
		finally
		{
			Adventurer.enterTurnTrigger -= onTurn;
		}
	}

	public static string CurrentPanel
	{
		get { return UIPanelManager.instance.CurrentPanel.name; }
	}

	public static void NoExceptions()
	{
		Assert.Empty(Host.Exceptions);
	}

	static List<KeyValuePair<FieldInfo, object>> Snapshot()
	{
		var values = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type type in typeof(GameState).Assembly.GetTypes())
		{
			if (type.Namespace == "UnityEngine" || type.ContainsGenericParameters)
				continue;
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral)
					continue;
				values.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
			}
		}
		return values;
	}

	static void Restore(FieldInfo field, object first)
	{
		if (!field.IsInitOnly)
		{
			field.SetValue(null, Copy(first));
			return;
		}
		// A read-only collection is emptied and refilled in place.
		IList list = field.GetValue(null) as IList;
		if (list != null && !list.IsFixedSize)
		{
			list.Clear();
			foreach (object item in (IList)first)
				list.Add(item);
		}
		IDictionary map = field.GetValue(null) as IDictionary;
		if (map != null)
		{
			map.Clear();
			foreach (DictionaryEntry entry in (IDictionary)first)
				map.Add(entry.Key, entry.Value);
		}
	}

	static object Copy(object value)
	{
		if (value is Array)
			return ((Array)value).Clone();
		if (value is IList || value is IDictionary)
		{
			object copy = Activator.CreateInstance(value.GetType());
			if (value is IList)
				foreach (object item in (IList)value)
					((IList)copy).Add(item);
			else
				foreach (DictionaryEntry entry in (IDictionary)value)
					((IDictionary)copy).Add(entry.Key, entry.Value);
			return copy;
		}
		// Other collections (the popup queue's Queue<T>, sets) are copied through their
		// IEnumerable<T> constructor.
		if (value is ICollection && value.GetType().IsGenericType)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}
}
