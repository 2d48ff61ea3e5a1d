/*
 * Tests the data layer without the inspector: ItemsDBBack's add and lookup rules, and fileSaver
 * writing it as JSON under Application.dataPath and reading it back. The first test builds one
 * store step by step, so each assert depends on the calls above it; the second points the static
 * data path at a temporary folder and restores it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests
{
    static ItemsDBBack Back()
    {
        return new ItemsDBBack { ItemsBase = new List<ItemData>(), TransformationsBase = new List<ItemTransformation>() };
    }

    [Fact]
    public void ItemsDBBackUpsertsAndLooksUp()
    {
        var back = Back();
        var emblem = new Sprite();
        // addItem and addTransition give -1 when they append and the index of the replaced entry
        // otherwise; Air+Fire replaces Fire+Air, so a pair matches in either order.
        Assert.Equal(-1, back.addItem(ItemIndex.Air, null, null, null));
        Assert.Equal(0, back.addItem(ItemIndex.Air, null, emblem, null));
        Assert.Equal(-1, back.addTransition(ItemIndex.Fire, ItemIndex.Air, ItemIndex.Sun));
        Assert.Equal(0, back.addTransition(ItemIndex.Air, ItemIndex.Fire, ItemIndex.Storm));

        Assert.Same(emblem, back.getItemData(ItemIndex.Air).orbEmblem);
        Assert.Single(back.ItemsBase);
        Assert.Single(back.TransformationsBase);
        Assert.Equal(ItemIndex.Storm, back.findResult(ItemIndex.Fire, ItemIndex.Air));
        // getTransformItems throws both when the result has no item data, as Storm does here, and
        // when the pair has no recipe.
        Assert.Equal("No Item Data Found", Assert.Throws<Exception>(() => back.getTransformItems(ItemIndex.Air, ItemIndex.Fire)).Message);
        Assert.Equal("No Item Data Found", Assert.Throws<Exception>(() => back.getTransformItems(ItemIndex.Air, ItemIndex.Water)).Message);
        back.addItem(ItemIndex.Storm, null, null, null);
        Assert.Equal(ItemIndex.Storm, back.getTransformItems(ItemIndex.Fire, ItemIndex.Air));
        Assert.Null(back.getItemData(ItemIndex.Mud));
    }

    [Fact]
    public void FileSaverSavesAndLoadsItemsDBBack()
    {
        var dataPath = Application.dataPath;
        Application.dataPath = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var saver = new fileSaver<ItemsDBBack>("items");
            // Before the gamedata folder exists there is nothing to load, and null comes back.
            Assert.Null(saver.loadFromFile());
            Directory.CreateDirectory(Application.dataPath + "/gamedata");
            var back = Back();
            var emblem = new Sprite();
            var material = new Material();
            back.itemsFoldout = new List<bool> { true };
            back.transitionsFoldout = new List<bool> { false };
            back.addItem(ItemIndex.Fire, null, emblem, material);
            back.addTransition(ItemIndex.Fire, ItemIndex.Air, ItemIndex.Sun);
            saver.saveToFile(back);

            var json = File.ReadAllText(Application.dataPath + "/gamedata/items.dat");
            // The recipe was added as Fire then Air, yet it is stored as codes 1 and 19, the lower
            // first.
            foreach (var field in new[] { "\"_itemsBase\"", "\"_code\":19", "\"orbEmblem\"", "\"_transformationsBase\"", "\"_item1\":1", "\"_item2\":19", "\"_result\":46" })
                Assert.Contains(field, json);
            var loaded = saver.loadFromFile();
            Assert.Equal(new[] { true }, loaded.itemsFoldout);
            Assert.Equal(new[] { false }, loaded.transitionsFoldout);
            // The same instances come back because engine objects are written as instance ids and
            // read back from the live objects.
            Assert.Same(emblem, loaded.getItemData(ItemIndex.Fire).orbEmblem);
            Assert.Same(material, loaded.getItemData(ItemIndex.Fire).orbMaterial);
            Assert.Equal(ItemIndex.Sun, loaded.findResult(ItemIndex.Air, ItemIndex.Fire));
        }
        finally
        {
            Directory.Delete(Application.dataPath, true);
            Application.dataPath = dataPath;
        }
    }
}
