/*
 * Serializable shop entry that pairs a prefab with its cost.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItem
{
	public GameObject prefab;
	public int cost;
}
