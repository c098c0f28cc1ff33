/*
 * Implements IInputService over a Unity InputActionAsset: the constructor enables the whole asset.
 * Each Bind or Unbind finds the action from the two enum names and adds or removes the callback on
 * its performed or canceled event.
 */
#region

using System;
using Game.Infrastructure.Input;
using UnityEngine.InputSystem;

#endregion

namespace Code.Infrastructure.Input
{
    public class InputService : IInputService
    {
        private readonly InputActionAsset _inputActions;

        public InputService(InputActionAsset inputActions)
        {
            _inputActions = inputActions;
            // Enabled once here so that bound actions raise their events; an action in a disabled
            // map raises none.
            _inputActions.Enable();
        }

        public void BindActionPerformed(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback)
        {
            FindAction(map, action).performed += callback;
        }

        public void UnbindActionPerformed(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback)
        {
            // Removal needs the same delegate instance that was bound; a new lambda with the same
            // body removes nothing.
            FindAction(map, action).performed -= callback;
        }

        public void BindActionCancelled(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback)
        {
            FindAction(map, action).canceled += callback;
        }

        public void UnbindActionCancelled(ControlMap map, ControlActions action, Action<InputAction.CallbackContext> callback)
        {
            FindAction(map, action).canceled -= callback;
        }

        private InputAction FindAction(ControlMap map, ControlActions action)
        {
            // Names come from ToString, so ControlMap.PlayerStateMachine with
            // ControlActions.Confirm looks up the action "Confirm" in the map
            // "PlayerStateMachine". A missing map name makes FindActionMap return null, and the
            // chained call then throws NullReferenceException. A missing action name gives null,
            // so the caller's += or -= throws instead.
            return _inputActions.FindActionMap(map.ToString()).FindAction(action.ToString());
        }
    }
}
