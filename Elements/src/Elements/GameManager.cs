/*
 * Keeps one persistent manager that rooms reach through the static instance field.
 * triggerRoomChange re-enables the center room's trigger, raises playerRoomChanged and only
 * afterwards records the room, so handlers still read the previous room from getLastVisitedRoom.
 * Item lookups pass through to the ItemsDB component on the same object.
 */
using UnityEngine;

namespace Elements
{
    public delegate void PlayerLocation(short roomNumber);
    public class GameManager : MonoBehaviour
    {
        public GameObject centerRoom;
        public static event PlayerLocation playerRoomChanged;
        public static GameManager instance;
        private short lastRoomVisited;
        private ItemsDB itemsDB;
        public GameObject orbPrefab;

        // Awake is called before Start()
        private void Awake()
        {
            // A later duplicate deactivates and destroys itself, so instance keeps pointing at the
            // first manager.
            if (instance == null)
            {
                instance = this;
                itemsDB = GetComponent<ItemsDB>();
                DontDestroyOnLoad(this);
            }
            else
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }

        public void triggerRoomChange(short roomNumber)
        {
            if (playerRoomChanged != null)
            {
                centerRoom.GetComponent<CenterRoom>().enabled = true;
                // Enables the second collider on the center room object, so that object needs at
                // least two colliders or this line throws.
                centerRoom.GetComponents<Collider>()[1].enabled = true;
                playerRoomChanged(roomNumber);
                lastRoomVisited = roomNumber;
            }
        }

        public ItemIndex getResultedItem(ItemIndex item1, ItemIndex item2)
        {
            return itemsDB.getTransformItems(item1, item2);
        }

        public ItemData getItemData(ItemIndex code)
        {
            return itemsDB.getItemData(code);
        }

        public short getLastVisitedRoom()
        {
            return lastRoomVisited;
        }
    }
}
