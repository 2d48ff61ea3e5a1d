/*
 * Per-door state a room animates: transform, open flag, target heights, running coroutine.
 */
using UnityEngine;

namespace Elements
{
    [System.Serializable]
    public struct Door
    {
        public Transform door;
        public bool isOpen;
        public float yOpened;
        public float yClosed;
        public Coroutine animationSequence;
    }
}
