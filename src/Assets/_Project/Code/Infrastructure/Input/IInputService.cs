/*
 * Contract for adding and removing callbacks on an input action's performed and canceled events,
 * the action chosen by an action map from ControlMap and an action from ControlActions.
 */
#region

using System;
using Game.Infrastructure.Input;
using UnityEngine.InputSystem;

#endregion

namespace Code.Infrastructure.Input
{
    public interface IInputService
    {
        void BindActionPerformed(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback);

        void UnbindActionPerformed(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback);

        void BindActionCancelled(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback);

        void UnbindActionCancelled(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback);
    }
}
