/*
 * Asks the menu manager to switch to the assigned menu, when both exist.
 */
using UnityEngine;

public class MenuLauncher : MonoBehaviour {

    public MenuObject menu;

    void SwitchMenu() {
        if(MenuManager.instance && menu != null) {
            MenuManager.instance.SwitchToMenu(menu);
        }
    }

}
