/*
 * Defines the game's three non-consumable store products as static WK_Sales objects, built once by
 * the static constructor. Each product uses the same ID on Google Play and on the Apple App Store,
 * and all three share the same title key.
 */
using UnityEngine.Purchasing;

public static class PuzzlePurchases
{
	public static WK_Sales fullversionSale;
	public static WK_Sales logicversionSale;
	public static WK_Sales recreationversionSale;

	/// <summary>
	/// Returns a new array on each call, in the order full, logic, recreation.
	/// </summary>
	public static WK_Sales[] GetAllSales()
	{
		WK_Sales[] allSales = { fullversionSale, logicversionSale, recreationversionSale };

		return allSales;
	}

	/// <summary>
	/// Runs before the first use of any member, so all three fields are set before anything reads
	/// them.
	/// </summary>
	static PuzzlePurchases()
	{
		fullversionSale = new WK_Sales
		{
			type = ProductType.NonConsumable,
			allPlatformsID = "de.ralrenix.puzzle.full",

			platformSpecificIDs = new IDs
			{
				{ "de.ralrenix.puzzle.full", GooglePlay.Name },
				{ "de.ralrenix.puzzle.full", AppleAppStore.Name }
			},

			fallbackProductName = "scene.inapp.title"
		};

		logicversionSale = new WK_Sales
		{
			type = ProductType.NonConsumable,
			allPlatformsID = "de.ralrenix.puzzle.logic",

			platformSpecificIDs = new IDs
			{
				{ "de.ralrenix.puzzle.logic", GooglePlay.Name },
				{ "de.ralrenix.puzzle.logic", AppleAppStore.Name }
			},

			fallbackProductName = "scene.inapp.title"
		};

		recreationversionSale = new WK_Sales
		{
			type = ProductType.NonConsumable,
			allPlatformsID = "de.ralrenix.puzzle.recreation",

			platformSpecificIDs = new IDs
			{
				{ "de.ralrenix.puzzle.recreation", GooglePlay.Name },
				{ "de.ralrenix.puzzle.recreation", AppleAppStore.Name }
			},

			fallbackProductName = "scene.inapp.title"
		};
	}
}
