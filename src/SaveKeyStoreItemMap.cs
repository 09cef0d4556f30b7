/*
 * Translates between gear save keys and store gear values in both directions through two static
 * dictionaries filled by static initializers. The two tables are hand-kept mirrors holding the
 * same 13 pairs, so adding a gear means adding its pair to both, or one direction of lookup will
 * fail.
 */
using System.Collections.Generic;

public class SaveKeyStoreItemMap
{
	#region Map Values
	/// <summary>
	/// Keyed by save key; GetGearBySaveKey works only for save keys listed here.
	/// </summary>
	private static Dictionary<GameState.SaveKey, StoreItem.Gear> gearValues = new Dictionary<GameState.SaveKey, StoreItem.Gear>()
	{
		{GameState.SaveKey.GearCoinCounter,		StoreItem.Gear.CoinCounter},
		{GameState.SaveKey.GearConstructionHat,	StoreItem.Gear.ConstructionHat},
		{GameState.SaveKey.GearFlare,			StoreItem.Gear.Flare},
		{GameState.SaveKey.GearGPS,				StoreItem.Gear.GPS},			
		{GameState.SaveKey.GearHikingBoots,		StoreItem.Gear.HikingBoots},	
		{GameState.SaveKey.GearKayak,			StoreItem.Gear.Kayak},			
		{GameState.SaveKey.GearMarathonNumber,	StoreItem.Gear.MarathonNumber},	
		{GameState.SaveKey.GearMiningCart,		StoreItem.Gear.MiningCart},		
		{GameState.SaveKey.GearRocketShoes,		StoreItem.Gear.RocketShoes},	
		{GameState.SaveKey.GearSquirrelSuit,	StoreItem.Gear.SquirrelSuit},	
		{GameState.SaveKey.GearToboggan,		StoreItem.Gear.Toboggan},		
		{GameState.SaveKey.GearTreasureMap,		StoreItem.Gear.TreasureMap},
		{GameState.SaveKey.GearRib,				StoreItem.Gear.Rib}
	};
	
	private static Dictionary<StoreItem.Gear, GameState.SaveKey> saveKeyValuesByGear = new Dictionary<StoreItem.Gear, GameState.SaveKey>()
	{
		{StoreItem.Gear.CoinCounter,	 	GameState.SaveKey.GearCoinCounter},
		{StoreItem.Gear.ConstructionHat, 	GameState.SaveKey.GearConstructionHat},
		{StoreItem.Gear.Flare,				GameState.SaveKey.GearFlare},
		{StoreItem.Gear.GPS,				GameState.SaveKey.GearGPS},			
		{StoreItem.Gear.HikingBoots,		 	GameState.SaveKey.GearHikingBoots},	
		{StoreItem.Gear.Kayak,				GameState.SaveKey.GearKayak},			
		{StoreItem.Gear.MarathonNumber,		GameState.SaveKey.GearMarathonNumber},	
		{StoreItem.Gear.MiningCart,			GameState.SaveKey.GearMiningCart},		
		{StoreItem.Gear.RocketShoes,		GameState.SaveKey.GearRocketShoes},	
		{StoreItem.Gear.SquirrelSuit,		GameState.SaveKey.GearSquirrelSuit},	
		{StoreItem.Gear.Toboggan,			GameState.SaveKey.GearToboggan},		
		{StoreItem.Gear.TreasureMap,		GameState.SaveKey.GearTreasureMap},
		{StoreItem.Gear.Rib,				GameState.SaveKey.GearRib}
	};
	#endregion
	
	public static StoreItem.Gear GetGearBySaveKey(GameState.SaveKey saveKey)
	{
		// Indexer lookup: a save key not in gearValues throws KeyNotFoundException rather than
		// returning a default gear.
		return gearValues[saveKey];
	}
	
	public static GameState.SaveKey GetSaveKeyByGear(StoreItem.Gear gear)
	{
		// Same rule in reverse: a gear missing from saveKeyValuesByGear throws
		// KeyNotFoundException.
		return saveKeyValuesByGear[gear];
	}
}
