// Stand-in for Unity's Input System package: an asset read from Unity's .inputactions JSON, its maps and
// actions found by name. Press and Release stand in for the device: they raise performed and canceled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        /// <summary>
        /// Reads only map and action names; Unity's FromJson also reads bindings, IDs and control
        /// schemes, which this ignores.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            using JsonDocument document = JsonDocument.Parse(json);

            foreach (JsonElement map in document.RootElement.GetProperty("maps").EnumerateArray())
            {
                asset._maps.Add(new InputActionMap(map.GetProperty("name").GetString(),
                                                   map.GetProperty("actions").EnumerateArray()
                                                      .Select(x => new InputAction(x.GetProperty("name").GetString()))));
            }

            return asset;
        }

        /// <summary>
        /// Matches the exact name only, whereas Unity's lookup also accepts an ID.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId) => _maps.FirstOrDefault(x => x.Name == nameOrId);

        public void Enable()
        {
            foreach (InputAction action in _maps.SelectMany(x => x.Actions))
                action.Enabled = true;
        }
    }

    public class InputActionMap
    {
        internal readonly string Name;

        internal readonly InputAction[] Actions;

        internal InputActionMap(string name, IEnumerable<InputAction> actions)
        {
            Name = name;
            Actions = actions.ToArray();
        }

        public InputAction FindAction(string nameOrId) => Actions.FirstOrDefault(x => x.Name == nameOrId);
    }

    public class InputAction
    {
        internal readonly string Name;

        internal bool Enabled;

        internal InputAction(string name)
        {
            Name = name;
        }

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public void Press()
        {
            if (Enabled)
                performed?.Invoke(new CallbackContext());
        }

        public void Release()
        {
            if (Enabled)
                canceled?.Invoke(new CallbackContext());
        }

        /// <summary>
        /// Empty here, while Unity's carries the control, phase and value.
        /// </summary>
        public struct CallbackContext
        {
        }
    }
}
