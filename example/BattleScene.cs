/*
 * Builds a small battle world in code and returns handles to its parts. It creates a floor
 * collider with two navmesh areas, a camera and a player entity with its motor, movement
 * controller, preview visuals, health and animator. It also creates a holo copy that reuses the
 * player's motor and animator, a marker prefab config, one Stugger action config, input actions
 * read from disk, and a BattleModeEntryPoint wired to all of them. The host and the tests drive
 * the result through Aim and Action.
 */
using System;
using System.IO;
using System.Reflection;
using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.HoloCopy;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Health;
using Game.Infrastructure.Input;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;

namespace Example
{
    // The battle scene, built the way a loaded scene is: objects inactive, serialized fields set, then activated.
    public class BattleScene
    {
        public Camera Camera;

        public EntityProperties Player;

        public HoloCopy HoloCopy;

        public PlayerDecisionMarkerConfig MarkerConfig;

        /// <summary>
        /// Same config object the entry point receives; the tests also use it to check that Stugger
        /// takes its frame count from here.
        /// </summary>
        public BattleActionParameters StuggerConfig;

        public InputActionAsset InputActions;

        /// <summary>
        /// A call with no arguments gives an empty action list, so the entry point's loop decides
        /// and plays nothing; the tests use that to drive actions by hand.
        /// </summary>
        public static BattleScene Build(params BattleActionType[] actions)
        {
            // Clears objects, pending Start calls, navmesh areas and yielded tasks left by an
            // earlier Build, so each test starts from an empty world.
            EngineLoop.Clear();
            BattleScene scene = new BattleScene();

            GameObject floor = new GameObject("Floor") { layer = LayerMask.NameToLayer("Environment") };
            BoxCollider floorCollider = floor.AddComponent<BoxCollider>();
            // A 40 by 40 slab one unit thick, centred half a unit down, so its top face is the
            // plane y = 0 from -20 to 20 on x and z.
            floorCollider.center = new Vector3(0f, -0.5f, 0f);
            floorCollider.size = new Vector3(40f, 1f, 40f);
            // The tests depend on this layout: (1, 0, 5) is reached in a straight line, (8, 0, 8)
            // only round a corner, and (8, 0, 0) lies off the mesh.
            NavMesh.AddArea(-2f, -2f, 2f, 10f);
            NavMesh.AddArea(-2f, 6f, 10f, 10f);

            GameObject camera = new GameObject("Camera");
            // Placed 10 up and 10 back from the origin; Aim only rotates it, so every aim ray
            // starts from this point.
            camera.transform.position = new Vector3(0f, 10f, -10f);
            scene.Camera = camera.AddComponent<Camera>();

            GameObject player = new GameObject("Player");
            player.SetActive(false);
            GameObject model = new GameObject("Model");
            model.transform.SetParent(player.transform, false);
            Animator animator = model.AddComponent<Animator>();
            model.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
            KinematicCharacterMotor motor = player.AddComponent<KinematicCharacterMotor>();
            MovementController movementController = player.AddComponent<MovementController>();
            // The controller gets the same motor that the entity and the holo copy use.
            movementController.Motor = motor;
            EntityPreviewVisuals previewVisuals = player.AddComponent<EntityPreviewVisuals>();
            SetField(previewVisuals, "snapshotGhostMaterial", new Material { name = "Ghost" });
            scene.Player = player.AddComponent<EntityProperties>();
            scene.Player.animator = animator;
            // Each entry is mapped to an action object, and the entry point handles them one at a
            // time in this order.
            scene.Player.battleActionTypes = actions;
            scene.Player.MovementController = movementController;
            scene.Player.KinematicCharacterMotor = motor;
            scene.Player.EntityPreviewVisuals = previewVisuals;
            scene.Player.EntityHealth = player.AddComponent<EntityHealth>();
            // Activated only after every field above is set.
            player.SetActive(true);

            GameObject holoCopy = new GameObject("HoloCopy");
            holoCopy.SetActive(false);
            scene.HoloCopy = holoCopy.AddComponent<HoloCopy>();
            // Player's own movement controller, motor and animator serve as both the copy's and
            // its origin's, so a preview moves the real player; the entry point restores a
            // snapshot afterwards.
            SetField(scene.HoloCopy, "movementController", movementController);
            SetField(scene.HoloCopy, "motor", motor);
            SetField(scene.HoloCopy, "originMotor", motor);
            SetField(scene.HoloCopy, "animator", animator);
            SetField(scene.HoloCopy, "originAnimator", animator);

            GameObject marker = new GameObject("Marker");
            marker.SetActive(false);
            scene.MarkerConfig = ScriptableObject.CreateInstance<PlayerDecisionMarkerConfig>();
            // The prefab component sits on an inactive object that is never activated here.
            scene.MarkerConfig.PlayerDecisionMarkerPrefab = marker.AddComponent<PlayerDecisionMarker>();

            scene.StuggerConfig = ScriptableObject.CreateInstance<BattleActionParameters>();
            scene.StuggerConfig.ActionType = BattleActionType.Stugger;
            // 30 frames in all, 6 of them for the transition; the Stugger test expects exactly
            // these 30 ticks.
            scene.StuggerConfig.TotalFrames = 30;
            scene.StuggerConfig.TransitionFrames = 6;

            // Read from the program's base directory; the file must be copied there or ReadAllText
            // throws.
            string controls = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Controls.inputactions"));
            scene.InputActions = InputActionAsset.FromJson(controls);

            GameObject battleMode = new GameObject("BattleMode");
            battleMode.SetActive(false);
            BattleModeEntryPoint entryPoint = battleMode.AddComponent<BattleModeEntryPoint>();
            entryPoint.Camera = scene.Camera;
            entryPoint.InputActions = scene.InputActions;
            entryPoint.MarkerConfig = scene.MarkerConfig;
            // Only one parameters asset is given, so Stugger is the only action with a config.
            entryPoint.ActionConfigs = new[] { scene.StuggerConfig };
            entryPoint.Entity = scene.Player;
            entryPoint.HoloCopy = scene.HoloCopy;
            // Activated last, after every reference it needs is in place.
            battleMode.SetActive(true);

            return scene;
        }

        public InputAction Action(ControlActions action)
        {
            // Looks the action up by the enum names in the PlayerStateMachine map, so those names
            // must match the action and map names in Controls.inputactions exactly.
            return InputActions.FindActionMap(ControlMap.PlayerStateMachine.ToString()).FindAction(action.ToString());
        }

        // The camera looks at the floor point (x, 0, z) and the player marks it.
        public void Aim(float x, float z)
        {
            Transform cameraTransform = Camera.transform;
            // Turns the camera toward the point without moving it. For example, Aim(0, 0) gives
            // the direction (0, -10, 10), which pitches the camera 45 degrees down along +z.
            cameraTransform.rotation = Quaternion.LookRotation(new Vector3(x, 0f, z) - cameraTransform.position, Vector3.up);
            // Rotation is set before the press, so the press happens with the camera already
            // facing the new point.
            Action(ControlActions.Mark).Press();
        }

        private static void SetField(object target, string name, object value)
        {
            // Looks only for private and non-public instance fields declared on the runtime type,
            // not on its base classes. A wrong name makes GetField return null, and SetValue then
            // throws.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
