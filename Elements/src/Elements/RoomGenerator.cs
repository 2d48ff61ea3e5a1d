/*
 * Runs one room of the level: four doors that slide vertically, a trigger that reports the
 * player's arrival to GameManager, and an orb spawn point. Start takes each door's current height
 * as closed and 2 units above as open, then opens the center door and listens for room changes.
 * Entering and leaving the trigger set the door pattern. Each room change closes or reopens the
 * center door and refills an empty spawn point with a new orb of this room's type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elements
{
    public class RoomGenerator : MonoBehaviour
    {
        [SerializeField] Door previousRoomDoor;
        [SerializeField] Door nextRoomDoor;
        [SerializeField] Door centerRoomDoor;
        [SerializeField] Door endOfCorridoor;
        [SerializeField] short roomNumber;
        [SerializeField] float ccHeight; //capsule collider height
        [SerializeField] float ccRadius; //capsule collider radius
        [SerializeField] ItemIndex roomOrbType;
        [SerializeField] Transform spawnPoint;

        // Start is called before the first frame update
        private void Start()
        {
            SetOpenClosedStates(ref previousRoomDoor, 2.0f, 0f);
            SetOpenClosedStates(ref nextRoomDoor, 2.0f, 0f);
            SetOpenClosedStates(ref centerRoomDoor, 2.0f, 0f);
            SetOpenClosedStates(ref endOfCorridoor, 2.0f, 0f);
            OpenDoor(ref centerRoomDoor);
            GameManager.playerRoomChanged += OnRoomChanged;
        }

        // The event is static and outlives the room, so all five subscriptions are removed.
        private void OnDestroy()
        {
            for (int i = 0; i < 5; i++)
            {
                GameManager.playerRoomChanged -= OnRoomChanged;
            }
        }

        private void SetOpenClosedStates(ref Door door, float openedOffset = 2.0f, float closedOffset = 0.0f)
        {
            // Example: a door at y = 1 gets yOpened 3 and yClosed 1.
            door.yOpened = door.door.position.y + openedOffset;
            door.yClosed = door.door.position.y + closedOffset;
            // Each call adds one subscription, which makes five with the one in Start, and the
            // loop in OnDestroy has to match that count.
            GameManager.playerRoomChanged += OnRoomChanged;
        }

        private void OnTriggerEnter()
        {
            // The manager is told first, so room-change handlers run before this room sets its own
            // doors.
            GameManager.instance.triggerRoomChange(roomNumber);
            PlayerEntered();
        }

        private void OnTriggerExit()
        {
            PlayerExited();
        }

        private void PlayerEntered()
        {
            CloseDoor(ref previousRoomDoor);
            OpenDoor(ref nextRoomDoor);
            OpenDoor(ref centerRoomDoor);
            OpenDoor(ref endOfCorridoor);
        }

        private void PlayerExited()
        {
            CloseDoor(ref previousRoomDoor);
            CloseDoor(ref nextRoomDoor);
            // The center door stays open when the last room reported was 5, the center room.
            if (GameManager.instance.getLastVisitedRoom() != 5)
            {
                CloseDoor(ref centerRoomDoor);
            }
            OpenDoor(ref endOfCorridoor);
        }

        private void CloseDoor(ref Door door)
        {
            if (door.isOpen)
            {
                // Door is a struct passed by ref so the new flag and coroutine handle are written
                // back to the field; a running animation is stopped first so two coroutines don't
                // move one door at once.
                if (door.animationSequence != null)
                {
                    StopCoroutine(door.animationSequence);
                }
                door.isOpen = false;
                door.animationSequence = StartCoroutine(animateDoor(door.door, door.yClosed, 1.0f));
            }
        }

        private void OpenDoor(ref Door door)
        {
            if (!door.isOpen)
            {
                if (door.animationSequence != null)
                {
                    StopCoroutine(door.animationSequence);
                }
                door.isOpen = true;
                door.animationSequence = StartCoroutine(animateDoor(door.door, door.yOpened));
            }
        }

        private IEnumerator animateDoor(Transform door, float yTargetLocation, float animationSpeed = 1.0f)
        {
            // Each step moves the door by the fraction fixedDeltaTime * speed of the remaining
            // gap, for example 0.02 of it when fixedDeltaTime is 0.02 and speed is 1. Within 0.1
            // of the target the loop ends and the door snaps there.
            while (door.position.y > yTargetLocation + 0.1f || door.position.y < yTargetLocation - 0.1f)
            {
                door.position = new Vector3(door.position.x, Mathf.Lerp(door.position.y, yTargetLocation, Time.fixedDeltaTime * animationSpeed), door.position.z);
                yield return new WaitForSeconds(0.01f);
            }
            door.position = new Vector3(door.position.x, yTargetLocation, door.position.z);
        }

        private void OnRoomChanged(short changedRoomNumber)
        {
            //Close center room door if player moved to another room
            if (changedRoomNumber != roomNumber)
            {
                CloseDoor(ref centerRoomDoor);
            }

            //Open center room door if player went from this room to the center room
            if (GameManager.instance.getLastVisitedRoom() == roomNumber && changedRoomNumber == 5)
            {
                OpenDoor(ref centerRoomDoor);
            }

            var currentOrb = spawnPoint.GetComponentInChildren<OrbController>();

            // A new orb appears only when the spawn point has no orb child; its item is set before
            // it is parented at the spawn point's origin.
            if (currentOrb == null)
            {
                GameObject orbClone = Instantiate(GameManager.instance.orbPrefab);
                OrbController orbController = orbClone.GetComponent<OrbController>();
                orbController.Item = roomOrbType;
                orbController.transform.SetParent(spawnPoint);
                orbController.transform.localPosition = Vector3.zero;
            }
        }
    }
}
