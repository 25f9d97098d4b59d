/*
 * Declares how an input handler receives gestures, button presses and releases, and stamina
 * changes. It also declares how the handler switches buttons, dodge and block on and off.
 */
using UnityEngine;

public interface IInputInterface
{
    void setGestureData(Gesture.GestureData data);
    void buttonPressed(CombatEnums.Buttons buttonType);
    void buttonReleased();
    void StaminaChangedHandler(float curStamina, float maxStamina);
    void EnableButtons(bool enable);
    void EnableDodge(CombatEnums.DodgeDirection direction, bool enable);
    void EnableBlock(bool enable);
    void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed);
    void BlockPressed(bool pressed);
    void BlockDamage();
    /// <summary>
    /// Reports back which of the InputController's possible inputs was handled.
    /// </summary>
    void handledInput(InputController.PossibleInputs input);
}
