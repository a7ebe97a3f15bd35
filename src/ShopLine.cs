/*
 * Turns an item type into a lowercase name and formats it into the icon sprite name, so Ships with
 * the default pattern gives "islandshop_icon_ship".
 */
using System;
using UnityEngine;

public class ShopLine : MonoBehaviour
{
	public string UnformattedIconSpriteName = "islandshop_icon_{0}";
	public tk2dSprite Icon;

	public void SetIcon(IslandItemType type)
	{
		string typeName;

		switch(type)
		{
			case IslandItemType.Artifacts:
				typeName = "artifact";
				break;
			case IslandItemType.Nature:
				typeName = "nature";
				break;
			case IslandItemType.Ships:
				typeName = "ship";
				break;	
			case IslandItemType.Building:
				typeName = "building";
				break;			
			case IslandItemType.Animals:
				typeName = "animal";
				break;
			default:
				// A type outside the five listed cases throws.
				throw new ArgumentOutOfRangeException("type");
		}

		Icon.SetSprite(String.Format(UnformattedIconSpriteName, typeName));
	}
}
