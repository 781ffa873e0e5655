/*
 * Turns its game object on or off, ignoring requests that match the state it last applied.
 */
using UnityEngine;

public class EntityDisabler : MonoBehaviour {
        public Vector2 position => transform.position; 

        /// <summary>
        /// This starts true, so a first Set(true) call changes nothing.
        /// </summary>
        private bool set = true;

        public void Set(bool s) {
                if (set == s) return;
                set = s;
                gameObject.SetActive(set);
        }
}
