using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Blank art for the scenes: walks the game's own behaviours under the given objects and fills every
/// serialized field that is still null and whose type is an engine or UI-kit type (GameObject,
/// Transform, AudioClip, Material, Texture, Renderer, Animation, ParticleSystem, SpriteText,
/// UIActionBtn, ... and arrays of those) with a blank placeholder: an empty child object carrying
/// the component, or a named asset. References between the game's own components are left alone
/// (the scene builders wire them by hand).
/// </summary>
public static class Placeholders
{
	// Array sizes where the code indexes past 0 (Type.field -> length); other arrays get one element.
	public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
	{
		{ "Adventurer.ParachuteTextures", 17 },		// CurrentFlag - 84
		{ "Adventurer.JetpackParticleSystems", 2 },
		{ "AdventurerMesh.IceAxes", 2 },
		{ "AdventurerMesh.JetpackParticleSystems", 2 },
		{ "GameWorld.EnvironmentColors", 5 },
		{ "GameWorld.FloorTextures", 5 },
		{ "GameWorld.WaterTransforms", 2 },
		{ "GameplayPanel.TutorialGameObjects", 5 },
		{ "GameplayPanel.MeterLevelGameObjects", 4 },
		{ "StorePanel.GearIcons", 13 },
		{ "StorePanel.QuestionIcons", 2 },
		{ "StorePanel.IconMarkers", 2 },
		{ "MainMenuPanel.MusicSources", 4 },		// 2 of its own + the "Music Player" sources
		{ "OptionsPanel.MusicSources", 4 },
		{ "ObjectiveItem.Icons", 4 },		// 0 = not earned, then the icon indices 1-3
		{ "CollectibleSpawner.ColorMaterials", 3 },
	};

	// Animation clips the code plays by name on an Animation field (Type.field -> clip names).
	public static readonly Dictionary<string, string[]> AnimationClips = new Dictionary<string, string[]>
	{
		{ "Adventurer.cameraAnimation", new[] { "CameraCrash" } },
		{ "GameplayPanel.MaskAnimation", new[] { "Mask" } },
		{ "PlatformPiece.BridgeAnimation", new[] { "break" } },
		{ "Collectible.HoverAnimation", new[] { "hover" } },
	};

	// Fields the code tests for null to tell pieces apart; set by hand where a piece has one.
	public static readonly HashSet<string> Skip = new HashSet<string>
	{
		"PlatformPiece.BridgeGameObject", "PlatformPiece.BridgeAnimation", "PlatformPiece.TrackGameObject",
		"PlatformPiece.BrokenObject", "PlatformPiece.UnbrokenObject", "PlatformPiece.ExplodingObject",
		"AdventurerMesh.JetpackRenderer", "AdventurerMesh.JetpackInitialMaterial",
	};

	// Behaviours whose placeholders must not become their children (the hero's first child is its mesh).
	private static readonly HashSet<string> KeepChildrenFree = new HashSet<string> { "Adventurer" };

	// Kit types (global namespace) that count as placeholders rather than the game's own classes.
	private static readonly HashSet<string> KitTypes = new HashSet<string>
	{
		"SpriteText", "SpriteRoot", "Sprite", "UIButton", "UIActionBtn", "UIScrollList", "UITextField",
		"UIListItemContainer", "UIPanel", "UIPanelBase", "iTweenPath",
	};

	private static GameObject looseHolder;

	public static void Fill(params GameObject[] roots)
	{
		foreach (GameObject root in roots)
		{
			if (root == null)
				continue;
			List<GameObject> all = new List<GameObject>();
			Collect(root.transform, all);
			foreach (GameObject go in all)
			{
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					if (mb != null && !IsPlaceholderType(mb.GetType()))
						FillBehaviour(mb);
				}
			}
		}
	}

	private static void Collect(Transform t, List<GameObject> all)
	{
		all.Add(t.gameObject);
		for (int i = 0; i < t.GetChildCount(); i++)
			Collect(t.GetChild(i), all);
	}

	public static bool IsPlaceholderType(Type type)
	{
		if (type.IsArray)
			return IsPlaceholderType(type.GetElementType());
		if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
			return false;
		string ns = type.Namespace ?? "";
		return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || KitTypes.Contains(type.Name);
	}

	private static void FillBehaviour(MonoBehaviour mb)
	{
		for (Type type = mb.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			if (IsPlaceholderType(type))
				break;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
				if (!serialized || field.GetCustomAttribute<NonSerializedAttribute>() != null || !IsPlaceholderType(field.FieldType))
					continue;
				string key = type.Name + "." + field.Name;
				if (Skip.Contains(key))
					continue;
				object value = field.GetValue(mb);
				if (field.FieldType.IsArray)
				{
					Type element = field.FieldType.GetElementType();
					Array array = value as Array;
					if (array == null)
					{
						int size;
						if (!ArraySizes.TryGetValue(key, out size))
							size = 1;
						array = Array.CreateInstance(element, size);
						field.SetValue(mb, array);
					}
					for (int i = 0; i < array.Length; i++)
					{
						UnityEngine.Object item = array.GetValue(i) as UnityEngine.Object;
						if (item == null)
							array.SetValue(Make(element, field.Name + i, mb, key), i);
					}
				}
				else
				{
					UnityEngine.Object current = value as UnityEngine.Object;
					if (current == null)
						field.SetValue(mb, Make(field.FieldType, field.Name, mb, key));
				}
			}
		}
	}

	/// <summary>
	/// A blank object of the given engine or kit type: assets are created and named; a component
	/// gets an empty GameObject of its own under the owner (or, for owners whose children are
	/// counted, under a holder beside them).
	/// </summary>
	public static UnityEngine.Object Make(Type type, string name, Component owner, string key = null)
	{
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		GameObject go = new GameObject(name);
		go.transform.parent = ParentFor(owner);
		go.transform.localPosition = Vector3.zero;
		if (type == typeof(GameObject))
			return go;
		if (type == typeof(Transform))
			return go.transform;
		Type concrete = type;
		if (type == typeof(Renderer))
			concrete = typeof(MeshRenderer);
		else if (type == typeof(Collider))
			concrete = typeof(BoxCollider);
		else if (type == typeof(UIPanelBase))
			concrete = typeof(UIPanel);
		Component c = go.AddComponent(concrete);
		Animation animation = c as Animation;
		string[] clips;
		if (animation != null && key != null && AnimationClips.TryGetValue(key, out clips))
		{
			foreach (string clip in clips)
				animation.AddClip(clip, 1f);
		}
		return c;
	}

	private static Transform ParentFor(Component owner)
	{
		if (owner == null)
			return null;
		if (!KeepChildrenFree.Contains(owner.GetType().Name))
			return owner.transform;
		if (looseHolder == null)
			looseHolder = new GameObject("Placeholders-" + owner.GetType().Name);
		return looseHolder.transform;
	}
}
