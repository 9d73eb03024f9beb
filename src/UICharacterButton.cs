/*
 * Focuses the menu character manager on the assigned character transform when tapped, but only
 * once a character has spawned.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
public class UICharacterButton : UITapButton {

    public Transform character;

    protected override void OnTap()
    {
        MenuCharacterManager characterManager = Singlet<MenuCharacterManager>.Instance;

        if (characterManager.characterSpawned)
        {
            characterManager.FocusOnCharacter(character);
        }
    }
}
