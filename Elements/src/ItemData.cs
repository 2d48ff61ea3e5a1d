/*
 * Holds an item's code with the emblem sprite and optional material an orb shows for it; two
 * entries are equal when their codes match, which the list searches in ItemsDB rely on.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemData
{
    [SerializeField] ItemIndex _code;
    public Sprite orbEmblem;
    public Material orbMaterial;

    public ItemData(ItemIndex code, GameObject prefab)
    {
        _code = code;
    }

    public ItemIndex Code
    {
        get
        {
            return _code;
        }
        set
        {
            _code = value;
        }
    }

    public override bool Equals(object obj)
    {
        ItemData other = obj as ItemData;

        if (other == null)
        {
            return false;
        }

        return this._code == other._code;
    }

    public override int GetHashCode()
    {
        return (int)_code;
    }
}
