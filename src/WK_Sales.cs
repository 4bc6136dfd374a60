/*
 * Plain data for one store product: type, IDs, title key and video link.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class WK_Sales
{
	public ProductType type;
	public string allPlatformsID;
	public IDs platformSpecificIDs;

	public string fallbackProductName;
	public string videoURL;
}
