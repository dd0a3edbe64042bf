/*
 * Builds and refreshes the clothing locker UI. A coroutine started in Start waits until
 * DBManager.inv is set. It then creates one invUI tile per ID in Data.myLocker.myItemsIDs, parents
 * the tile under the content panel for its item type, records tile and item in itemsDisplayed, and
 * hooks a click on it to OnClick. Every frame, Update copies the item in each of the seven
 * equipped slots of Data.myLocker onto its slot button and redraws every tile. A click looks the
 * item up again in database and hands it to the CustomizeClothing component on this same
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class InventoryLoader : MonoBehaviour
{
    /// <summary>
    /// Maps each instantiated tile to the item it shows. The tile is the key, so a repeated item ID
    /// still gets its own entry; Update walks this map every frame to redraw the tiles.
    /// </summary>
    private Dictionary<GameObject, ClothingItem> itemsDisplayed = new Dictionary<GameObject, ClothingItem>();
    private List<GameObject> images = new List<GameObject>();
    /// <summary>
    /// Resolves item IDs to ClothingItem assets for the locker list, the equipped slots and clicks.
    /// </summary>
    public ClothingItemDatabase database;
    /// <summary>
    /// Placeholder shown on a slot button whose slot ID is negative.
    /// </summary>
    public Sprite emptySprite;

    /// <summary>
    /// Parent panels for the tiles, one for each of the seven item types handled in the switch in
    /// InstanciateLocker.
    /// </summary>
    public GameObject shirtContent;
    public GameObject pantsContent;
    public GameObject shoesContent;
    public GameObject hatContent;
    public GameObject faceContent;
    public GameObject facewareContent;
    public GameObject backblingContent;
    /// <summary>
    /// Equipped-slot buttons; Update expects each to have children named Sprite and
    /// SpriteDropShadow holding an Image, plus a TextMeshProUGUI somewhere beneath it.
    /// </summary>
    public GameObject shirtButton;
    public GameObject pantsButton;
    public GameObject shoesButton;
    public GameObject hatButton;
    public GameObject facewareButton;
    public GameObject faceButton;
    public GameObject backblingButton;
    /// <summary>
    /// Tile prefab cloned once per locker entry; it needs an EventTrigger component for AddEvent
    /// and the same Sprite, SpriteDropShadow and text children as the slot buttons.
    /// </summary>
    public GameObject invUI;

    void Start()
    {
        // Tiles therefore appear only after the wait below finishes; until then Update redraws the
        // slots and loops over an empty itemsDisplayed.
        StartCoroutine(InstanciateLocker());
    }

    IEnumerator InstanciateLocker()
    {
        // WaitUntil checks the condition once per frame, so the locker is read only after
        // DBManager.inv has been set.
        yield return new WaitUntil(() => DBManager.inv != null);
        // Starts from an empty map, so entries from any earlier run are dropped.
        itemsDisplayed = new Dictionary<GameObject, ClothingItem>();
        // IDs are processed in list order, and each one becomes a tile; with an empty list no
        // tiles are made.
        for (int i = 0; i < Data.myLocker.myItemsIDs.Count; i++)
        {
            ClothingItem item = database.GetItem(Data.myLocker.myItemsIDs[i]);
            GameObject itemdisplay;
            
            itemdisplay = Instantiate(invUI, Vector3.zero, Quaternion.identity);
            // Each of the seven types picks its own panel; a type outside these cases leaves the
            // tile unparented at the scene root.
            switch (item.type)
            {
                case ClothingItemType.Shirt:
                    itemdisplay.transform.SetParent(shirtContent.transform);
                    break;
                case ClothingItemType.Hat:
                    itemdisplay.transform.SetParent(hatContent.transform);
                    break;
                case ClothingItemType.Pants:
                    itemdisplay.transform.SetParent(pantsContent.transform);
                    break;
                case ClothingItemType.Faceware:
                    itemdisplay.transform.SetParent(facewareContent.transform);
                    break;
                case ClothingItemType.Shoes:
                    itemdisplay.transform.SetParent(shoesContent.transform);
                    break;
                case ClothingItemType.Face:
                    itemdisplay.transform.SetParent(faceContent.transform);
                    break;
                case ClothingItemType.Backbling:
                    itemdisplay.transform.SetParent(backblingContent.transform);
                    break;
            }

            // SetParent with its default keeps the tile's world scale, which under a scaled canvas
            // alters the local scale; resetting it to one makes the tile take on the panel's
            // scale.
            itemdisplay.transform.localScale = Vector3.one;
            
            itemsDisplayed.Add(itemdisplay, item);
            // item is declared inside the loop body, so each closure captures that iteration's
            // item and a click on any tile passes that tile's own ID.
            AddEvent(itemdisplay, EventTriggerType.PointerClick, delegate { OnClick(item.id); });
            Debug.Log(itemdisplay.name);
        }

    }
    
    /// <summary>
    /// Runs every frame and rewrites all seven slot buttons and every tile from Data.myLocker and
    /// database, so a change to a slot ID shows on the next frame without any notification.
    /// </summary>
    private void Update()
    {
        // A slot ID of zero or more counts as equipped: with shirtID 3 the button shows item 3's
        // sprite and displayName, while -1 or any other negative value shows emptySprite and the
        // text None. The same pattern repeats for the other six slots.
        if (Data.myLocker.shirtID > -1)
        {
            shirtButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.shirtID).sprite;
            shirtButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            shirtButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.shirtID).sprite;
            // The drop shadow reuses the main sprite tinted black at 70% alpha, so it reads as a
            // dark silhouette behind the image.
            shirtButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            shirtButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.shirtID).displayName;
        }
        else
        {
            // The colours are written in this branch too, so a slot that goes from equipped to
            // empty looks the same as one that was empty from the start.
            shirtButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            shirtButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            shirtButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            shirtButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            shirtButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }
        
        if (Data.myLocker.pantsID > -1)
        {
            pantsButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.pantsID).sprite;
            pantsButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            pantsButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.pantsID).sprite;
            pantsButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            pantsButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.pantsID).displayName;
        }
        else
        {
            pantsButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            pantsButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            pantsButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            pantsButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            pantsButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }
        
        if (Data.myLocker.shoeID > -1)
        {
            shoesButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.shoeID).sprite;
            shoesButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            shoesButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.shoeID).sprite;
            shoesButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            shoesButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.shoeID).displayName;
        }
        else
        {
            shoesButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            shoesButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            shoesButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            shoesButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            shoesButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }

        if (Data.myLocker.hatID > -1)
        {
            hatButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.hatID).sprite;
            hatButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            hatButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.hatID).sprite;
            hatButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            hatButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.hatID).displayName;
        }
        else
        {
            hatButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            hatButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            hatButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            hatButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            hatButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }

        if (Data.myLocker.facewareID > -1)
        {
            facewareButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.facewareID).sprite;
            facewareButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            facewareButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.facewareID).sprite;
            facewareButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            facewareButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.facewareID).displayName;
        }
        else
        {
            facewareButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            facewareButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            facewareButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            facewareButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            facewareButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }

        if (Data.myLocker.faceID > -1)
        {
            faceButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.faceID).sprite;
            faceButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            faceButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.faceID).sprite;
            faceButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            faceButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.faceID).displayName;
        }
        else
        {
            faceButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            faceButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            faceButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            faceButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            faceButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }
        
        if (Data.myLocker.backblingID > -1)
        {
            backblingButton.transform.Find("Sprite").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.backblingID).sprite;
            backblingButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            backblingButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = database.GetItem(Data.myLocker.backblingID).sprite;
            backblingButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            backblingButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = database.GetItem(Data.myLocker.backblingID).displayName;
        }
        else
        {
            backblingButton.transform.Find("Sprite").GetComponent<Image>().sprite = emptySprite;
            backblingButton.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
            backblingButton.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = emptySprite;
            backblingButton.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            backblingButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "None";
        }
        
        // Tiles whose item has an ID of zero or more get the same sprite, shadow and label
        // treatment as the slot buttons. An item with a negative ID only has its label cleared and
        // keeps whatever sprite the tile already had.
        foreach (KeyValuePair<GameObject, ClothingItem> pair in itemsDisplayed)
        {
            if (pair.Value.id >= 0)
            {
                pair.Key.transform.Find("Sprite").GetComponent<Image>().sprite = pair.Value.sprite;
                pair.Key.transform.Find("Sprite").GetComponent<Image>().color = Color.white;
                pair.Key.transform.Find("SpriteDropShadow").GetComponent<Image>().sprite = pair.Value.sprite;
                pair.Key.transform.Find("SpriteDropShadow").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
                pair.Key.transform.GetComponentInChildren<TextMeshProUGUI>().text = pair.Value.displayName;
            }
            else
            {
                pair.Key.transform.GetComponentInChildren<TextMeshProUGUI>().text = "";
            }
        }
    }
    
    

    /// <summary>
    /// Appends one listener entry to the object's existing EventTrigger. Nothing here adds the
    /// component, so the object must already carry one, and calling this twice for the same event
    /// runs the action twice.
    /// </summary>
    public void AddEvent(GameObject obj, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> action)
    {
        EventTrigger trigger = obj.GetComponent<EventTrigger>();
        var eventTrigger = new EventTrigger.Entry();
        eventTrigger.eventID = type;
        eventTrigger.callback.AddListener(action);
        trigger.triggers.Add(eventTrigger);
    }

    /// <summary>
    /// Looks the item up again by ID and passes it to the CustomizeClothing on this GameObject.
    /// Face items go to SetFace and must be FaceItem assets or the cast throws; every other type
    /// goes to SetItem.
    /// </summary>
    void OnClick(int id)
    {
        ClothingItem item = database.GetItem(id);
        if (item.type != ClothingItemType.Face)
            GetComponent<CustomizeClothing>().SetItem(item);
        else
            GetComponent<CustomizeClothing>().SetFace((FaceItem)item);
    }
}
