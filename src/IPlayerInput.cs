/*
 * Declares player actions driven by input: combat moves, and potions used from a menu.
 */
using UnityEngine;

public interface IPlayerInput
{
    void HandleSpecialAttack();
    void HandleBlock(bool pressed);
    void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed);
    void HandleGesture(Gesture.GestureData data);

    void HandlePotionMenu();
    void MenuPotionHandled(bool isHandled);
    void UseHealthPotion();
    /// <summary>
    /// The bool tells whether a timed potion is starting to be used.
    /// </summary>
    void UseAttackPowerPotion(bool startUsed);
    void UseStaminaPotion(bool startUsed);
}
