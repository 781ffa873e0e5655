/*
 * Shows a frames-per-second readout that the debug action turns on and off, refreshing every half
 * second of real time while it is shown. The troll action toggles a fixed multiplier on the
 * displayed number.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
public class FPSText : MonoBehaviour {
        private TextMeshProUGUI text;
        private bool troll;
        private Coroutine update;
        private void Start() {
                InputMaster ip = InputManager.Input;
                ip.UI.ToggleDebug.started += ToggleDebug;
                ip.UI.Troll.started += ToggleTroll;
                text = GetComponent<TextMeshProUGUI>();
        }

        private bool open;
        private void ToggleDebug(InputAction.CallbackContext x) => Toggle();
        private void ToggleTroll(InputAction.CallbackContext x) => troll = !troll;
        private IEnumerator UPDTEXT() {
                while (true) {
                        // The rate is the inverse of the unscaled frame time, and the cast
                        // truncates it. A 0.02-second frame shows 50, or 721 with the multiplier
                        // on.
                        text.text = string.Format("{0}", (int)((1f / Time.unscaledDeltaTime) * (troll ? 14.431f : 1)));
                        yield return new WaitForSecondsRealtime(0.5f);
                }
        }
        private void Toggle() {
                open = !open;
                text.enabled = open;
                if (open)
                        update = StartCoroutine(UPDTEXT());
                else if (update != null) {
                        StopCoroutine(update);
                        update = null;
                }
        }
        /// <summary>
        /// This removes the handlers that Start added.
        /// </summary>
        private void OnDisable() {
                InputManager.Input.UI.ToggleDebug.started -= ToggleDebug;
                InputManager.Input.UI.Troll.started -= ToggleTroll;
        }
}
