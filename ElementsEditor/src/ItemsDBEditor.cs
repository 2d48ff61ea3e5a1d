/*
 * Draws a custom Unity inspector for an ItemsDB asset with two collapsible sections, one for items
 * and one for item transitions. Each section has an Add form whose values pass to the database's
 * addItem or addTransition. Below the form is a list where each entry can be edited in place or
 * removed. Every entry's expanded state lives in a bool list on the asset (itemsFoldout or
 * transitionsFoldout), read and written by the same index as its data list, so every add and
 * remove must update both lists together. The asset reference is fetched lazily on the first draw.
 */
using UnityEngine;
using UnityEditor;

[CustomEditor(typeof(ItemsDB))]
public class ItemsDBEditor : Editor
{
    /// <summary>
    /// Static, so the open or closed state of these two sections is shared by every instance of
    /// this editor and survives reselecting the asset; the non-static list flags reset whenever a
    /// new editor instance is created.
    /// </summary>
    static bool itemsEditFoldout = false;
    bool itemsListFoldout = false;
    /// <summary>
    /// The Add form's staged values persist between repaints and are passed as they stand when Add
    /// is pressed.
    /// </summary>
    ItemIndex editedItemCode;
    GameObject editedItemPrefab;
    Sprite editedItemSprite;
    Material editedItemMaterial;

    static bool transformationsEditFoldout = false;
    bool transformationListFoldout = false;
    /// <summary>
    /// new ItemIndex() yields the enum's zero value, which is the initial choice shown in each
    /// popup.
    /// </summary>
    ItemIndex newItem1 = new ItemIndex();
    ItemIndex newItem2 = new ItemIndex();
    ItemIndex newResult = new ItemIndex();

    ItemsDB thisDB;

    public override void OnInspectorGUI()
    {
        // thisDB starts null in every new editor instance, so initialize runs on the first draw
        // and then only again if the reference is lost.
        if (thisDB == null)
        {
            initialize();
        }

        // Fields are assigned directly rather than through SerializedProperty, so the asset is
        // marked dirty on every pass to make Unity save those edits.
        EditorUtility.SetDirty(thisDB);

        itemsEditFoldout = EditorGUILayout.Foldout(itemsEditFoldout,"Edit Items");
        if (itemsEditFoldout)
        {
            EditorGUILayout.BeginVertical("box");
            EditorGUILayout.LabelField("Add Item Data:");
            editedItemCode = (ItemIndex)EditorGUILayout.EnumPopup("Item Code", editedItemCode);
            editedItemSprite = (Sprite)EditorGUILayout.ObjectField("Emblem Sprite", editedItemSprite, typeof(Sprite), false);
            editedItemMaterial = (Material)EditorGUILayout.ObjectField("Orb material", editedItemMaterial, typeof(Material), false);
            if (GUILayout.Button("Add"))
            {
                // addItem's return value decides where the matching foldout flag goes. A value of
                // -1 or lower appends the flag, and any other value resets the replaced entry's
                // flag, so itemsFoldout stays index-aligned with ItemsBase.
                int index = thisDB.addItem(editedItemCode, editedItemPrefab, editedItemSprite, editedItemMaterial);
                if (index > -1)
                {
                    thisDB.itemsFoldout[index] = false;
                }
                else
                {
                    thisDB.itemsFoldout.Add(false);
                }
            }
            EditorGUILayout.EndVertical();
            itemsListFoldout = EditorGUILayout.Foldout(itemsListFoldout,"Items:");
            if (itemsListFoldout)
            {
                // itemsFoldout[i] is read with the same index as ItemsBase[i], which relies on
                // both lists having matching lengths.
                for (int i = 0; i < thisDB.ItemsBase.Count; i++)
                {
                    EditorGUILayout.BeginVertical("box");
                    thisDB.itemsFoldout[i] = EditorGUILayout.Foldout(thisDB.itemsFoldout[i], thisDB.ItemsBase[i].Code.ToString());
                    if (thisDB.itemsFoldout[i])
                    {
                            thisDB.ItemsBase[i].Code = (ItemIndex)EditorGUILayout.EnumPopup("Item Code", thisDB.ItemsBase[i].Code);
                            thisDB.ItemsBase[i].orbEmblem = (Sprite)EditorGUILayout.ObjectField("Emblem Sprite", thisDB.ItemsBase[i].orbEmblem, typeof(Sprite), false);
                            thisDB.ItemsBase[i].orbMaterial = (Material)EditorGUILayout.ObjectField("Orb material", thisDB.ItemsBase[i].orbMaterial, typeof(Material), false);
                            if (GUILayout.Button("Remove"))
                            {
                                // Both lists lose the entry at the same index so later flags stay
                                // paired with their items.
                                thisDB.ItemsBase.RemoveAt(i);
                                thisDB.itemsFoldout.RemoveAt(i);
                            }
                    }
                    EditorGUILayout.EndVertical();
                }
            }


        }

        transformationsEditFoldout = EditorGUILayout.Foldout(transformationsEditFoldout, "Edit Transitions");
        if (transformationsEditFoldout)
        {
            EditorGUILayout.BeginVertical("box");
            newItem1 = (ItemIndex)EditorGUILayout.EnumPopup("Item 1 Code", newItem1);
            newItem2 = (ItemIndex)EditorGUILayout.EnumPopup("Item 2 Code", newItem2);
            newResult = (ItemIndex)EditorGUILayout.EnumPopup("result Code", newResult);
            if (GUILayout.Button("Add"))
            {
                // The same rule as for items applies here: the returned index picks the flag so
                // transitionsFoldout tracks TransformationsBase entry for entry.
                int index = thisDB.addTransition(newItem1,newItem2,newResult);
                if (index > -1)
                {
                    thisDB.transitionsFoldout[index] = false;
                }
                else
                {
                    thisDB.transitionsFoldout.Add(false);
                }
            }
            EditorGUILayout.EndVertical();
            transformationListFoldout = EditorGUILayout.Foldout(transformationListFoldout, "Transformations");
            if (transformationListFoldout)
            {
                // transitionsFoldout is indexed alongside TransformationsBase in the same way as
                // the item list above.
                for (int i = 0; i<thisDB.TransformationsBase.Count; i++)
                {
                    ItemTransformation trans = thisDB.TransformationsBase[i];
                    // The label joins the three codes, so Item1 A, Item2 B and Result C display as
                    // "A+B->C".
                    thisDB.transitionsFoldout[i] = EditorGUILayout.Foldout(thisDB.transitionsFoldout[i], trans.Item1.ToString() + "+" + trans.Item2 + "->" + trans.Result);
                    if (thisDB.transitionsFoldout[i])
                    {
                        GUILayout.BeginVertical("box");
                        trans.Item1 = (ItemIndex)EditorGUILayout.EnumPopup("Item Code", trans.Item1);
                        trans.Item2 = (ItemIndex)EditorGUILayout.EnumPopup("Item Code", trans.Item2);
                        trans.Result = (ItemIndex)EditorGUILayout.EnumPopup("Item Code", trans.Result);

                        if (GUILayout.Button("Remove"))
                        {
                            // The data entry and its flag are removed together to keep the two
                            // lists aligned.
                            thisDB.TransformationsBase.RemoveAt(i);
                            thisDB.transitionsFoldout.RemoveAt(i);
                        }
                        GUILayout.EndVertical();
                    }
                }
            }
        }
    }

    void initialize()
    {
        // target is the object Unity is inspecting, cast here to the database type this editor is
        // registered for.
        thisDB = (ItemsDB)target;
        // Each data list and its foldout list are created as a pair, and only when the data list
        // is missing.
        if (thisDB.ItemsBase == null)
        {
            thisDB.ItemsBase = new System.Collections.Generic.List<ItemData>();
            thisDB.itemsFoldout = new System.Collections.Generic.List<bool>();
        }

        if (thisDB.TransformationsBase == null)
        {
            thisDB.TransformationsBase = new System.Collections.Generic.List<ItemTransformation>();
            thisDB.transitionsFoldout = new System.Collections.Generic.List<bool>();
        }
    }
}
