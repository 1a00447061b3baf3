/*
 * Serializable pair of a relation threshold value and its comment text.
 */
using UnityEngine;

[System.Serializable]
public class RelationLevel
{
    public int Range;
    public string Comment;
}
