/*
 * Base for an avatar slot that remembers which items are worn and which are owned. Both lists are
 * kept in SavedPrefs as '|'-joined strings, under "selected-" and "bying-" keys followed by Id.
 * Start hides everything, re-selects the saved items through the virtual Select and loads the
 * owned set. AddItem rewrites the owned list on each purchase. Select, HideAll and SaveSelected
 * are empty here and are meant for subclasses to fill in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarPart : MonoBehaviour{
	public string Id;
	public string DefaultItems = string.Empty;

	public HashSet<string> Bying = new HashSet<string>();

	protected IEnumerable<string> StringToCollection(string s){
		string[] array = s.Split (new char[]{ '|' });
		List<string> collection = new List<string> ();
		foreach (string item in array) {
			collection.Add (item);
		}
		return collection;
	}

	/// <summary>
	/// Each item gets a trailing '|', so {"a","b"} becomes "a|b|", and splitting that back yields
	/// "a", "b" and an empty string.
	/// </summary>
	protected string CollectionToString(IEnumerable<string> collection){
		string s = string.Empty;
		foreach (string item in collection) {
			s = s + item + "|";
		}
		return s;
	}

	void Start(){
		HideAll ();
		// Both keys fall back to DefaultItems, so when nothing is saved the default items count as
		// both worn and owned.
		IEnumerable<string> selected = StringToCollection (SavedPrefs.GetString ("selected-" + Id, DefaultItems));
		IEnumerable<string> bying = StringToCollection (SavedPrefs.GetString ("bying-" + Id, DefaultItems));
		foreach (string id in selected) {
			Select (id);
		}
		foreach (string item in bying) {
			Bying.Add (item);
		}
	}

	public bool HasItem(string itemId){
		return Bying.Contains (itemId);
	}

	public void AddItem(string itemId){
		Bying.Add (itemId);
		SavedPrefs.SetString ("bying-" + Id, CollectionToString (Bying));
	}

	public virtual void Select(string id){
		
	}

	public virtual void SaveSelected(){

	}

	protected void SaveSelected(string collection){
		SavedPrefs.SetString ("selected-" + Id, collection);
	}

	public virtual void HideAll(){

	}
}
