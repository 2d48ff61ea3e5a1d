/*
 * Describes a rule that combines two items into a result item. The two inputs are kept in
 * ascending order, and equality and hashing use only the inputs. A pattern with any result
 * therefore finds the stored rule for the same pair, given in either order.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemTransformation
{
    [SerializeField] ItemIndex _item1;
    [SerializeField] ItemIndex _item2;
    [SerializeField] ItemIndex _result;

    public ItemTransformation(ItemIndex item1, ItemIndex item2, ItemIndex result)
    {
        _item1 = item1;
        _item2 = item2;

        alignItems();

        _result = result;
    }

    public ItemIndex Item1
    {
        get
        {
            return _item1;
        }

        set
        {
            _item1 = value;
            alignItems();
        }
    }
    public ItemIndex Item2
    {
        get
        {
            return _item2;
        }

        set
        {
            _item2 = value;
            alignItems();
        }
    }
    public ItemIndex Result
    {
        get
        {
            return _result;
        }
        set
        {
            _result = value;
        }
    }

    /// <summary>
    /// Runs after every change to an input, so the order always holds.
    /// </summary>
    private void alignItems()
    {
        //Keep items in ascending index order
        if (_item1 > _item2)
        {
            ItemIndex tempItem = _item1;
            _item1 = _item2;
            _item2 = tempItem;
        }
    }

    public override bool Equals(object obj)
    {
        ItemTransformation other = obj as ItemTransformation;

        if (other == null)
        {
            return false;
        }

        return (this._item1 == other._item1 && this._item2 == other._item2);
    }

    public override int GetHashCode()
    {
        // Example: inputs 3 and 7 hash to 3007, and inputs 7 and 3 give the same because they are
        // reordered.
        return (int)_item1 * 1000 + (int)_item2;
    }
}
