using UnityEngine;

namespace Elements
{
    /// <summary>
    /// Trigger volume for the hub; entering it reports this room's number so every room can react
    /// to the move.
    /// </summary>
    public class CenterRoom : MonoBehaviour
    {
        [SerializeField] short roomNumber;

        // Start is called before the first frame update
        void Start()
        {

        }

        private void OnTriggerEnter(Collider collider)
        {
            GameManager.instance.triggerRoomChange(roomNumber);
        }
    }
}
