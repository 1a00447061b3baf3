/*
 * Manages one clothing group, identified by Id. It tracks which items are shown, which items and
 * colours are owned, and the current tint, and persists all of these through SavedPrefs as
 * '|'-joined strings under keys built from a prefix plus Id. Start hides everything, replays the
 * saved selection, loads purchases and reapplies the colour. Select toggles an item, first
 * dropping the others unless Multiselect is set, and saves the selection only if that item is
 * owned. AddItem and AddColor record purchases. SelectColor tints the base parts and the selected
 * items, but saves the colour only when it is owned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClothesType : MonoBehaviour
{
    public string Id;                       // Группа одежды
    public bool Multiselect;                // можно выбрать несколько?
    /// <summary>
    /// Fallback '|'-separated item ids, used both for the selection and for the owned items when
    /// nothing is saved.
    /// </summary>
    public string DefaultItems = string.Empty;
    public bool Colorize;                   // можно красить?
    public GameObject[] BaseItems;          // основные компоненты объекта
    public List<ClothesItem> Items;
    public string DefaultColor;             // базовый цвет
    public List<Color> Colors;              // доступные цвета
    public string CurrentColor;             // текущий цвет
    public List<ClothesItem> Selected = new List<ClothesItem>(); // выбранные вещи

    /// <summary>
    /// Owned item ids, loaded in Start and extended by AddItem.
    /// </summary>
    public HashSet<string> Bying = new HashSet<string>();         // купленное в разделе вещей
    public HashSet<string> ByingColors = new HashSet<string>();   // куплененное в разделе цветов

    void Start()
    {
        // HideAll also empties Selected, so every replayed id below is shown rather than toggled
        // off.
        HideAll();

        var selectedRaw = StringToCollection(SavedPrefs.GetString("selected-" + Id, DefaultItems));
        var byingRaw = StringToCollection(SavedPrefs.GetString("bying-" + Id, DefaultItems));
        if (Colorize)
        {
            CurrentColor = SavedPrefs.GetString("color-" + Id, DefaultColor);
        }
        else
        {
            CurrentColor = null;
        }
        // The fallback is DefaultColor alone, so the base colour counts as owned.
        var byingColorsRaw = StringToCollection(SavedPrefs.GetString("byingColors-" + Id, DefaultColor));

        // On a fresh component Bying is still empty at this point, so HasItem is false inside
        // Select and replaying the selection does not rewrite the save. Ids with no matching item
        // are skipped.
        foreach (var item in selectedRaw)
        {
            ClothesItem clothesItem = GetItem(item);
            if (clothesItem != null)
                Select(clothesItem.Id);
        }

        // The empty entry left by a trailing '|' is added as well.
        foreach (var item in byingRaw)
        {
            Bying.Add(item);
        }

        foreach (var item in byingColorsRaw)
        {
            ByingColors.Add(item);
        }

        UpdateColor();
    }

    /// <summary>
    /// Разбирет строку по |
    /// </summary>
    private IEnumerable<string> StringToCollection(string s)
    {
        // 'a|b|' gives 'a', 'b' and an empty string; an empty input gives one empty string.
        var parts = s.Split('|');
        var collection = new List<string>();
        foreach (var item in parts)
        {
            collection.Add(item);
        }

        return collection;
    }

    /// <summary>
    /// Весь список через |
    /// </summary>
    private string CollectionToString(IEnumerable<ClothesItem> collection)
    {
        var str = string.Empty;

        foreach (var item in collection)
        {
            // Every id is followed by '|', so {a, b} becomes 'a|b|'.
            str += item.Id + "|";
        }

        return str;
    }

    /// <summary>
    /// Весь список через |
    /// </summary>
    private string CollectionToString(IEnumerable<string> collection)
    {
        var str = string.Empty;

        foreach (var item in collection)
        {
            str += item + "|";
        }

        return str;
    }

    /// <summary>
    /// Есть ли цвет в разделе
    /// </summary>
    public bool HasColor(string colorId)
    {
        return ByingColors.Contains(colorId);
    }

    /// <summary>
    /// Есть ли предмет в разделе
    /// </summary>
    public bool HasItem(string itemId)
    {
        return Bying.Contains(itemId);
    }

    /// <summary>
    /// Добавить предмет
    /// </summary>
    public void AddItem(string itemId)
    {
        Bying.Add(itemId);
        SavedPrefs.SetString("bying-" + Id, CollectionToString(this.Bying));
        // Persists only the selected items that are owned, so items that are previewed but not
        // bought are left out of the save.
        SavedPrefs.SetString("selected-" + Id, CollectionToString(this.Selected.Where(s => { return this.Bying.Contains(s.Id); })));
        Debug.Log(CollectionToString(this.Selected.Where(s => { return this.Bying.Contains(s.Id); })));
    }

    /// <summary>
    /// Добавить цвет
    /// </summary>
    public void AddColor(string itemId)
    {
        ByingColors.Add(itemId);
        // Saves the colour currently applied, not itemId, so the purchase keeps the active tint.
        SavedPrefs.SetString("color-" + Id, CurrentColor);
        SavedPrefs.SetString("byingColors-" + Id, CollectionToString(ByingColors));
    }

    /// <summary>
    /// Вернуть предмет из коллекции
    /// </summary>
    public ClothesItem GetItem(string itemId)
    {
        // Returns null when no item has this id.
        ClothesItem item = Items.Find(p => p.Id.Equals(itemId));
        return item;
    }

    /// <summary>
    /// Обновить цвет всего
    /// </summary>
    private void UpdateColor()
    {
        // Groups that are not colourable keep their renderers' colours untouched.
        if (Colorize)
        {
            foreach (GameObject base_item in BaseItems)
            {
                var spriteRenderer = base_item.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    // A string that fails to parse yields the default Color, which is all zero,
                    // i.e. transparent black.
                    spriteRenderer.color = stringToColor(CurrentColor);
                }
            }

            foreach (var item in Selected)
            {
                item.SetColor(stringToColor(CurrentColor));
            }
        }
    }

    /// <summary>
    /// выбрать цет
    /// </summary>
    public void SelectColor(string color)
    {

        if (Colorize)
        {
            CurrentColor = color;
            UpdateColor();

            // A colour that is not owned is previewed but not saved, so the next Start restores
            // the last saved colour.
            if (HasColor(color))
                SavedPrefs.SetString("color-" + Id, CurrentColor);
        }
    }

    /// <summary>
    /// Выбрать предмет
    /// </summary>
    public void Select(int id)
    {
        Select(Items[id].Id);
    }

    /// <summary>
    /// Выбрать предмет
    /// </summary>
    public void Select(string id)
    {
        // Single-select groups hide and drop the previous selection before the new item is
        // handled.
        if (!Multiselect)
        {
            foreach (var item in Selected)
            {
                item.Hide();
            }
            Selected.Clear();
        }

        ClothesItem obj = Items.Find(p => p.Id.Equals(id));

        if (obj.Id != null)
        {
            // Toggles: an item already shown is hidden and deselected, otherwise it is shown and
            // added.
            if (obj.IsShowed)
            {
                obj.Hide();
                Selected.Remove(obj);
            }
            else
            {
                obj.Show();
                Selected.Add(obj);
            }
        }

        if (HasItem(id))
            SavedPrefs.SetString("selected-" + Id, CollectionToString(this.Selected));

        // Reapplies the tint so a newly shown item takes CurrentColor.
        UpdateColor();
    }

    /// <summary>
    /// Скрыть все вещи
    /// </summary>
    public void HideAll()
    {
        foreach (var item in Items)
        {
            item.Hide();
        }
        Selected.Clear();
    }

    /// <summary>
    /// Перевод строки в цвет
    /// </summary>
    public static Color stringToColor(string s)
    {
        Color color;
        ColorUtility.TryParseHtmlString(s, out color);
        return color;
    }

    /// <summary>
    /// Перевод цвета в строку
    /// </summary>
    public static string colorToString(Color c)
    {
        // Produces '#RRGGBBAA', e.g. '#FF0000FF' for opaque red, which stringToColor reads back.
        return "#" + ColorUtility.ToHtmlStringRGBA(c);
    }
}
