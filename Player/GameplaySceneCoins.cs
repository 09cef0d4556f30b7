using UnityEngine;

/// <summary>
/// GameplayScene's coins, power-ups and run HUD: the magnet effect with its trigger (so the
/// trigger rides on the hero and counts as part of its body), the HUD's distance marker, the
/// 1000 m cloner offers with their buttons, and the small scripts on the track's and hero's
/// objects: the stampede on its piece, the mining cart in each hero mesh, a self-destroying
/// sparkle on the golden grub.
/// </summary>
public static partial class GameplayScene
{
	static void BuildCoins(GameplayPanel gameplay)
	{
		// The magnet effect: particles with the magnet's trigger under them. Adventurer.Reset hangs
		// it on the hero's spine, so the trigger moves with the hero as part of its body.
		GameObject magnetEffect = new GameObject("MagnetParticles");
		Child(magnetEffect, "MagnetParticleSystem", Vector3.zero).AddComponent<ParticleSystem>();
		adventurer.MagnetParticleGameObject = magnetEffect;
		adventurer.MagnetTriggerGameObject.transform.parent = magnetEffect.transform;
		adventurer.MagnetTriggerGameObject.transform.localPosition = Vector3.zero;

		// HUD: the distance marker drops in with its text.
		GameObject marker = Child(gameplay.gameObject, "DistanceMarker", new Vector3(0f, 3f, 0f));
		gameplay.DistanceMarkerTransform = marker.transform;
		gameplay.DistanceMarkerText = Child(marker, "DistanceMarkerText", Vector3.zero).AddComponent<SpriteText>();

		// The 1000 m offers, off screen until shown.
		gameplay.IsBuyCoins = Offer(gameplay, "IsBuyCoins", "BuyCoinYes", "BuyCoinNo");
		gameplay.IsBuyGrubs = Offer(gameplay, "IsBuyGrubs", "BuyGrubYes", "BuyGrubNo");

		// The mining cart the hero rides in a Forest gully, in each hero mesh.
		for (int i = 0; i < CharacterCount; i++)
			Child((GameObject)Resources.Load("AdventurerMesh-" + i), "MiningCart", Vector3.zero).AddComponent<MiningCart>();

		// A one-shot sparkle on the golden grub, gone after its duration.
		GameObject sparkle = Child(Prefab("GoldenGrubPrefab"), "GrubSparkle", Vector3.zero);
		sparkle.AddComponent<ParticleSystem>();
		sparkle.AddComponent<SelfDestructParticleSystem>();
	}

	static GameObject Offer(GameplayPanel gameplay, string name, string yes, string no)
	{
		GameObject offer = Child(gameplay.gameObject, name, new Vector3(1000f, 1000f, -12f));
		UiButton(offer, yes, gameplay, yes);
		UiButton(offer, no, gameplay, no);
		return offer;
	}
}
