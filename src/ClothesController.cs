/*
 * Drives shop previews for clothing parts. While the shop is open it remembers one browsed part,
 * the items that part should keep (lastItems) and the colour it should return to (lastColor).
 * Previews change the part freely, and switching parts or closing the shop re-applies the
 * remembered items and colour. Purchases through OnItemByed and OnColorByed update that memory, so
 * a bought preview stays on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClothesController : MonoBehaviour {
	public List<ClothesType> avatarParts;
	List<ClothesItem> lastItems = new List<ClothesItem>();
	string selectedPart;
	string lastColor;

	public void ShowItem(string partId, string itemId)
	{
		// Before moving to another part, the previous part gets its remembered colour and items
		// back.
		ClothesType part = GetPart (selectedPart);
		if (part != null && selectedPart != partId && lastColor != null)
			part.SelectColor (lastColor);

		if (selectedPart != partId) {
			if (part != null) {
				part.HideAll ();
				foreach (ClothesItem item in lastItems) {
					part.Select (item.Id);
				}
			}
			selectedPart = partId;
			part = GetPart (selectedPart);
			lastColor = part.CurrentColor;
			lastItems.Clear ();
			lastItems.AddRange (GetPart (partId).Selected);
		}

		// An item is remembered only if the part reports it as owned, and for a single-select part
		// it replaces the previous choice; an unowned item is only previewed by SetItem.
		if (part.HasItem (itemId)) {
			if(!part.Multiselect)
				lastItems.Clear ();
			lastItems.Add (part.GetItem (itemId));
		}

		SetItem (partId, itemId);
	}

	public void ShowColor(string partId, string color)
	{
		ClothesType part = GetPart (selectedPart);
		if (selectedPart != partId) {
			if (part != null) {
				part.HideAll ();
				foreach (ClothesItem item in lastItems) {
					part.Select (item.Id);
				}
				if(part.Colorize && lastColor != null)
					part.SelectColor (lastColor);
			}

			selectedPart = partId;
			part = GetPart (selectedPart);

			lastItems.Clear ();
			lastItems.AddRange (part.Selected);
		}

		if (part != null) {
			// The remembered colour becomes the current colour if it is owned, then the requested
			// colour if that is owned, so previewing an unowned colour leaves the last owned one
			// to restore.
			if(part.HasColor(part.CurrentColor))
				lastColor = part.CurrentColor;
			if(part.HasColor(color))
				lastColor = color;
			
			part.SelectColor (color);
		}
	}

	public void OnColorByed(string partId, string colorId)
	{
		ClothesType part = GetPart (partId);
		if (part != null) {
			// Clearing lastColor stops OnCloseShop from putting an earlier colour back over the
			// one just bought.
			lastColor = null;
			part.AddColor (colorId);
		}
	}

	public void SetItem(string partId, string itemId)
	{
		ClothesType part = GetPart (partId);
		if (part != null) {
			part.Select (itemId);
		}
	}

	public void OnOpenShop(string partId){
		selectedPart = partId;
		ClothesType part = GetPart (partId);
		if (part.Colorize)
			lastColor = part.CurrentColor;
		lastItems.Clear ();
		lastItems.AddRange (part.Selected);
	}

	public void OnItemByed(string partId, string itemId)
	{
		ClothesType part = GetPart (partId);
		if (!GetPart(partId).Multiselect)
			lastItems.Clear ();
		lastItems.Add (part.GetItem(itemId));
		part.AddItem(itemId);
	}

	public void OnCloseShop()
	{
		ClothesType part = GetPart (selectedPart);
		if (selectedPart != null && lastColor != null)
			part.SelectColor (lastColor);
		if (selectedPart != null && selectedPart.Length > 0) {
			// Multi-select parts are hidden first, so that only the remembered items show again.
			if (part.Multiselect) {
				part.HideAll ();
			}
			foreach (ClothesItem item in lastItems) {
				part.Select (item.Id);
			}
			lastItems.Clear ();
			selectedPart = null;
		}
	}

	public ClothesType GetPart(string id){
		return avatarParts.Find (p => p.Id == id);
	}

	public bool IsItemShowed(string partId, string item)
	{
		return GetPart(partId).GetItem(item).IsShowed;
	}
}
