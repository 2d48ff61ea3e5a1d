/*
 * Plain serializable object with the same item table, combination rules and lookups as the ItemsDB
 * component, but its lists are private serialized fields reached through properties. addItem and
 * addTransition overwrite an entry with a matching key or append a new one. Queries scan the lists
 * linearly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ItemsDBBack
{
    //editor settings
    public List<bool> itemsFoldout;
    public List<bool> transitionsFoldout;

    [SerializeField] private List<ItemData> _itemsBase;
    [SerializeField]
    private List<ItemTransformation> _transformationsBase;
    public List<ItemData> ItemsBase
    {
        get
        {
            return _itemsBase;
        }
        set
        {
            _itemsBase = value;
        }
    }

    public List<ItemTransformation> TransformationsBase
    {
        get
        {
            return _transformationsBase;
        }
        set
        {
            _transformationsBase = value;
        }
    }

    public int addItem(ItemIndex code, GameObject prefab, Sprite sprite, Material material)
    {
        ItemData data = new ItemData(code, prefab);
        data.orbEmblem = sprite;
        data.orbMaterial = material;
        // The match is by code alone; the return value is the replaced index, or -1 when the item
        // was appended.
        int index = _itemsBase.IndexOf(data);
        if(index > -1)
        {
            _itemsBase[index] = data;
        }
        else
        {
            _itemsBase.Add(data);
        }
        return index;  
    }

    public int addTransition(ItemIndex item1, ItemIndex item2, ItemIndex result)
    {
        ItemTransformation transformation = new ItemTransformation(item1, item2, result);
        // Rules are matched by their sorted input pair, so (B, A) replaces a stored (A, B).
        int index = _transformationsBase.IndexOf(transformation);
        if (index > -1)
        {
            _transformationsBase[index] = transformation;
        }
        else
        {
            _transformationsBase.Add(transformation);
        }
        return index;
    }

    public ItemIndex getTransformItems(ItemIndex item1, ItemIndex item2)
    { 
        // Throws when the pair has no rule and EmptyItem is not in the item list, or when the
        // rule's result has no item entry.
        ItemIndex resultedItemCode = findResult(item1, item2);
        for (int i = 0; i < _itemsBase.Count; i++)
        {
            if (resultedItemCode == _itemsBase[i].Code)
            {
                return _itemsBase[i].Code;
            }
        }
        throw new System.Exception("No Item Data Found");
    }

    public ItemIndex findResult(ItemIndex item1, ItemIndex item2)
    {
        // The result is left empty because Equals compares only the inputs.
        ItemTransformation searchPattern = new ItemTransformation(item1, item2, ItemIndex.EmptyItem);
        int index = _transformationsBase.IndexOf(searchPattern);
        if (index > -1)
        {
            return _transformationsBase[index].Result;
        }
 
        return ItemIndex.EmptyItem;
    }

    public ItemData getItemData(ItemIndex code)
    {
        for (int i = 0; i < _itemsBase.Count; i++)
        {
            if (_itemsBase[i].Code == code)
            {
                return _itemsBase[i];
            }
        }
        // Null when no entry has the code.
        return null;
    }
}
