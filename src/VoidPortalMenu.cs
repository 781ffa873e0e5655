using Cinemachine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Portal screen holding the sub-panels. Only one can be open at a time.
/// </summary>
public class VoidPortalMenu : MonoBehaviour
{
    public static VoidPortalMenu Instance;

    [Header("References")]
    public CanvasGroup group;
    public static Action OnClose;
    OpenMenu menu;
    public List<CanvasGroup> menus;
    private enum OpenMenu
    {
        None,
        Levels,
        Upgrade,
        Quests,
        Rest,
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Open()
    {
        group.Group(true);
        // With no argument, the previously chosen panel is shown again and its OnOpen runs again.
        // If none was chosen, all panels are hidden.
        UpdateMenu();
    }

    public void Continue()
    {
        group.Group(false);
        OnClose?.Invoke();
        // Leaving the portal restores the player to full health.
        Player.Instance?.Health.HealToFull();
    }

    public void QuitButton ()
    {
        Application.Quit();
    }

    /// <summary>
    /// Upgrades the stats of the player.
    /// </summary>
    public void Levels() => UpdateMenu(OpenMenu.Levels);

    /// <summary>
    /// Upgrades the inventory of the player. Or separate.
    /// </summary>
    public void Upgrade() => UpdateMenu(OpenMenu.Upgrade);

    /// <summary>
    /// Opens completable challenge things to earn rewards.
    /// </summary>
    public void Quest() => UpdateMenu(OpenMenu.Quests);

    /// <summary>
    /// Confirms the challenge you have chosen if you have one.
    /// </summary>
    public void Rest() => UpdateMenu(OpenMenu.Rest);

    /// <summary>
    /// Updates the current menu given one to open. Opens none if this is the same as the previous.
    /// </summary>
    private void UpdateMenu(OpenMenu m = OpenMenu.None)
    {
        // Choosing the panel that is already open closes it. Calling with None while nothing is
        // open also lands here.
        if (menu == m)
        {
            menu = OpenMenu.None;
            menus.ForEach(x => x.Group(false, 0.15f));
            return;
        }
        if (m != OpenMenu.None)
            menu = m;
        switch (menu)
        {
            case OpenMenu.None:
                menus.ForEach(x => x.Group(false, 0.15f));
                break;
            case OpenMenu.Levels:
                ShowMenu("Levels");
                break;
            case OpenMenu.Upgrade:
                ShowMenu("Upgrades");
                break;
            case OpenMenu.Quests:
                ShowMenu("Quests");
                break;
            case OpenMenu.Rest:
                ShowMenu("Rest");
                break;
            default:
                menus.ForEach(x => x.Group(false, 0.15f));
                break;
        }
    }

    /// <summary>
    /// Opens the menu of name 'name' and closes all others. Calls OnOpen.
    /// </summary>
    void ShowMenu(string name)
    {
        menus.ForEach(x =>
        {
            // Panels are found by GameObject name. Upgrade looks for "Upgrades", so the names must
            // match these strings exactly.
            bool y = x.gameObject.name == name;
            x.Group(y, 0.15f);
            if (y && x.TryGetComponent(out VoidMenu vm))
                vm.OnOpen();
        });
    }
}
