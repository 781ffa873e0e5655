/*
 * Opens and closes a map overlay with its own InputMaster's UI Map action, fading the CanvasGroup
 * over 0.25 seconds; that input is enabled in Start and disabled in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class MapManager : MonoBehaviour
{
    private CanvasGroup group;
    private InputMaster input;
    private bool open;

    // Start is called before the first frame update
    void Start()
    {
        group = GetComponent<CanvasGroup>();

        SetGroup(false);

        input = new InputMaster();
        input.Enable();

        input.UI.Map.started += _ => { Toggle(); };
    }

    private void Toggle()
    {
        SetGroup(!open);
    }

    void SetGroup(bool a)
    {
        open = a;
        group.DOFade(a ? 1 : 0, 0.25f);
        // Interaction and raycast blocking switch immediately, not after the fade.
        group.interactable = a;
        group.blocksRaycasts = a;
    }

    private void OnDestroy()
    {
        input.Disable();
    }
}
