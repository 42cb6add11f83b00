/*
 * Holds an item's kind, type number, sprite, tint, name and description.
 */
using UnityEngine;

public class Item : MonoBehaviour {
	public enum ItemType { gun, ammo, empty }

	public ItemType type;
	public int typeId;
	public Sprite image;
	public Color color = Color.white;
	public string descriptiveName;
	public string description;
}
