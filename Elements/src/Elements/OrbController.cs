/*
 * Drives one collectible orb. Its item code picks the emblem sprite and material from the
 * manager's item table, its particle system shows a highlight, and its colliders and rigidbody can
 * be switched off and back on. The item can come from the inspector and be applied in Start, or be
 * assigned once from code through Item, which applies the visuals at once.
 */
using UnityEngine;

namespace Elements
{
    [RequireComponent(typeof(Collider))]
    public class OrbController : MonoBehaviour
    {
        [SerializeField] private ItemIndex orbItem;
        [SerializeField] private ParticleSystem highlither;
        [SerializeField] SpriteRenderer emblemRenderer;
        [SerializeField] Renderer orbRenderer;
        private Rigidbody _rbody;

        public ItemIndex Item
        {
            get
            {
                return orbItem;
            }
            set
            {
                // Only an empty orb accepts a new item, so code can assign the item once.
                if (orbItem == ItemIndex.EmptyItem)
                {
                    orbItem = value;
                    init();
                }
            }
        }

        private void Awake()
        {
            _rbody = GetComponent<Rigidbody>();
        }

        private void Start()
        {
            if(orbItem != ItemIndex.EmptyItem)
            {
                init();
            }

            highlither.Stop();
            highlither.Clear();
            _rbody = GetComponent<Rigidbody>();
        }

        public void Update()
        {
            // Turns the emblem toward the main camera every frame.
            emblemRenderer.transform.LookAt(Camera.main.transform.position);
        }

        public void init()
        {
            ItemData itemData = GameManager.instance.getItemData(orbItem);
            // An unknown code leaves the current sprite and material untouched.
            if (itemData != null)
            {
                emblemRenderer.sprite = itemData.orbEmblem;
                if(itemData.orbMaterial != null)
                {
                    orbRenderer.material = itemData.orbMaterial;
                }
            }
        }

        public void startHighlight()
        {
            if (!highlither.isPlaying)
            {
                highlither.Play();
                var emission = highlither.emission;
                emission.enabled = true;
            }
        }

        public void stopHighlight()
        {
            if (highlither.isPlaying)
            {
                highlither.Stop();
                highlither.Clear();
            } 
        }

        public void disable()
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
            stopHighlight();
            // Kinematic keeps physics from moving the orb while its colliders are off.
            _rbody.isKinematic = true;
        }

        public void enable()
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = true;
            }
            stopHighlight();
            // Colliders and physics come back, and any highlight is cleared as well.
            _rbody.isKinematic = false;
        }

    }
}
