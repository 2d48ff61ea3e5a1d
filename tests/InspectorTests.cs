/*
 * Drives the ItemsDB inspector as a user would, queuing picks and clicks and running one pass to
 * apply them, then checks the stored items, recipes and their foldout flags. Controls are
 * addressed by label and by their order in the pass, so each test first folds the groups it needs
 * open or closed.
 */
using UnityEditor;
using UnityEngine;
using Xunit;

public class InspectorTests
{
    /// <summary>
    /// The inspector of the example's ItemsDB with only "Edit Transitions" open.
    /// </summary>
    static Editor RecipeEditor(Game game)
    {
        var editor = Editor.CreateEditor(game.db);
        // Closing Edit Items keeps its Item Code and Add controls out of the pass, so the recipe
        // controls are the first with those labels.
        Game.Fold(editor, "Edit Items", false);
        Game.Fold(editor, "Edit Transitions", true);
        return editor;
    }

    [Fact]
    public void AddingAnItemReplacesItsCodeOrAppendsWithOneFlagEach()
    {
        var db = new GameObject("Data").AddComponent<ItemsDB>();
        var editor = Editor.CreateEditor(db);
        Game.Fold(editor, "Edit Items", true);
        var fireEmblem = new Sprite();
        foreach (var (code, emblem) in new[] { (ItemIndex.Air, new Sprite()), (ItemIndex.Fire, new Sprite()), (ItemIndex.Fire, fireEmblem) })
        {
            Inspector.Pick("Item Code", code);
            Inspector.Pick("Emblem Sprite", emblem);
            Inspector.Click("Add");
            Inspector.Pass(editor);
        }

        // Fire added twice replaces its entry, leaving two items with one foldout flag each.
        Assert.Equal(new[] { ItemIndex.Air, ItemIndex.Fire }, db.ItemsBase.ConvertAll(item => item.Code));
        Assert.Same(fireEmblem, db.getItemData(ItemIndex.Fire).orbEmblem);
        Assert.Equal(2, db.itemsFoldout.Count);
        Assert.Empty(db.TransformationsBase);
    }

    [Fact]
    public void TheItemListChangesAnItemAndRemovesItWithItsFlag()
    {
        var game = PlayTests.Fresh();
        var editor = Editor.CreateEditor(game.db);
        Game.Fold(editor, "Edit Items", true);
        Game.Fold(editor, "Items:", true);
        var text = Game.Fold(editor, "Fire", true);
        Assert.Contains("+ Air", text);
        Assert.Contains("- Fire", text);

        var material = new Material();
        // Index 1 skips the first Orb material field drawn in the pass and reaches the one in
        // Fire's open entry.
        Inspector.Pick("Orb material", material, 1);
        Inspector.Pass(editor);
        Assert.Same(material, game.db.getItemData(ItemIndex.Fire).orbMaterial);

        Inspector.Click("Remove");
        Inspector.Pass(editor);
        Assert.Equal(new[] { ItemIndex.Air, ItemIndex.Water, ItemIndex.Earth }, game.db.ItemsBase.ConvertAll(item => item.Code));
        // Removing Fire drops its open flag with it, so the flags left are all closed.
        Assert.Equal(new[] { false, false, false }, game.db.itemsFoldout);
    }

    [Fact]
    public void AddingARecipeTheOtherWayRoundReplacesIt()
    {
        var game = PlayTests.Fresh();
        var editor = RecipeEditor(game);
        Inspector.Pick("Item 1 Code", ItemIndex.Water);
        Inspector.Pick("Item 2 Code", ItemIndex.Fire);
        Inspector.Pick("result Code", ItemIndex.Geyser);
        Inspector.Click("Add");
        Inspector.Pass(editor);

        // Water+Fire matches the existing Fire+Water recipe, so it is replaced: the count stays
        // three and Fire+Water now gives Geyser.
        Assert.Equal(3, game.db.TransformationsBase.Count);
        Assert.Equal(3, game.db.transitionsFoldout.Count);
        Assert.Equal(ItemIndex.Geyser, game.db.findResult(ItemIndex.Fire, ItemIndex.Water));
    }

    [Fact]
    public void TheRecipeListKeepsIngredientsAscendingAndRemovesWithTheFlag()
    {
        var game = PlayTests.Fresh();
        var editor = RecipeEditor(game);
        Game.Fold(editor, "Transformations", true);
        Game.Fold(editor, "Earth+Water->Mud", true);

        Inspector.Pick("Item Code", ItemIndex.Wind);
        Inspector.Pass(editor);
        var recipe = game.db.TransformationsBase[1];
        // Earth, the first ingredient shown, becomes Wind, and the pair is stored with Water
        // first.
        Assert.Equal((ItemIndex.Water, ItemIndex.Wind, ItemIndex.Mud), (recipe.Item1, recipe.Item2, recipe.Result));

        Inspector.Click("Remove");
        Inspector.Pass(editor);
        // Removing the Mud recipe leaves the other two and their closed flags.
        Assert.Equal(new[] { ItemIndex.Steam, ItemIndex.Lava }, game.db.TransformationsBase.ConvertAll(item => item.Result));
        Assert.Equal(new[] { false, false }, game.db.transitionsFoldout);
    }
}
