/*
 * Console host for the battle scene. It parses the action list from the arguments, builds the
 * scene and runs one frame. It then reads commands line by line until input ends: each command
 * becomes an input press, a release or an aim plus one frame, or a wait of N frames, followed by a
 * status line. Unknown input prints the help again, and a bad action name ends the program with
 * code 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Player;
using Game.Infrastructure.Input;
using UnityEngine;

namespace Example
{
    // The host: builds the scene, then turns each typed command into input and runs frames.
    public static class Program
    {
        private const string Commands = @"commands:
  aim X Z   look at the floor point (X, 0, Z) and mark it
  hold      hold Rotation: aiming then sets the facing
  release   release Rotation
  select    select the marked point and preview the action
  confirm   confirm the decision
  cancel    cancel the decision
  wait N    run N frames";

        /// <summary>
        /// Single-word commands. Only Rotation is released again; the other actions are only
        /// pressed.
        /// </summary>
        private static readonly Dictionary<string, (ControlActions Action, bool Press)> Buttons =
            new Dictionary<string, (ControlActions Action, bool Press)>
            {
                ["hold"] = (ControlActions.Rotation, true),
                ["release"] = (ControlActions.Rotation, false),
                ["select"] = (ControlActions.Select, true),
                ["confirm"] = (ControlActions.Confirm, true),
                ["cancel"] = (ControlActions.Cancel, true)
            };

        public static int Main(string[] args)
        {
            // Default order when no arguments are given: Move, then Wait, then Stugger, then None.
            BattleActionType[] actions = { BattleActionType.Move, BattleActionType.Wait, BattleActionType.Stugger, BattleActionType.None };

            if (args.Length > 0)
            {
                actions = new BattleActionType[args.Length];

                // Each argument is parsed case-insensitively straight into actions[i], so "move
                // wait" gives { Move, Wait }. The first failure stops parsing and prints the valid
                // names.
                if (!args.Select((x, i) => Enum.TryParse(x, true, out actions[i])).All(x => x))
                {
                    Console.WriteLine("actions: " + string.Join(" ", Enum.GetNames(typeof(BattleActionType))));

                    return 1;
                }
            }

            BattleScene scene = BattleScene.Build(actions);
            // One frame before the first prompt runs pending Start calls, so the scene is live
            // before any input.
            EngineLoop.Frame();
            Console.WriteLine(Commands);
            Console.WriteLine(Status(scene));

            string line;

            // ReadLine returns null at end of input, which ends the loop with exit code 0.
            while ((line = Console.ReadLine()) != null)
            {
                int frames = Run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));

                // Covers unknown commands and also "wait 0" or a negative wait; both print the
                // help without running a frame.
                if (frames <= 0)
                {
                    Console.WriteLine(Commands);

                    continue;
                }

                for (int i = 0; i < frames; i++)
                    EngineLoop.Frame();

                Console.WriteLine(Status(scene));
            }

            return 0;
        }

        // Gives the input of a command and returns the frames it runs; 0 for an unknown command.
        private static int Run(BattleScene scene, string[] words)
        {
            // A blank line splits into no words, so FirstOrDefault gives null; "" then matches no
            // command and yields 0.
            string command = words.FirstOrDefault() ?? "";

            // A button needs exactly one word, so "hold now" falls through and counts as unknown.
            if (words.Length == 1 && Buttons.TryGetValue(command, out (ControlActions Action, bool Press) button))
            {
                if (button.Press)
                    scene.Action(button.Action).Press();
                else
                    scene.Action(button.Action).Release();

                return 1;
            }

            // Invariant culture, so "aim 1.5 -2" parses on any locale while "1,5" fails.
            if (command == "aim" && words.Length == 3
                                 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                                 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
            {
                scene.Aim(x, z);

                return 1;
            }

            // Only "wait N" with a whole number returns frames; everything else gives 0.
            return command == "wait" && words.Length == 2 && int.TryParse(words[1], out int frames) ? frames : 0;
        }

        private static string Status(BattleScene scene)
        {
            Transform player = scene.Player.transform;
            Vector3 forward = player.forward;
            // Heading in degrees from +z toward +x, rounded, then moved into 0 to 359. For
            // example, forward (1, 0, 0) gives 90 and forward (-1, 0, 0) gives -90 + 360 = 270.
            double yaw = (Math.Round(Math.Atan2(forward.x, forward.z) * Mathf.Rad2Deg) + 360) % 360;
            string[] markers = UnityEngine.Object.FindObjectsOfType<PlayerDecisionMarker>()
                                             .Select(x => x.transform.position.ToString())
                                             .ToArray();

            // Invariant culture keeps decimal points fixed whatever the locale; "none" and "off"
            // stand for no markers and an inactive holo copy.
            return string.Format(CultureInfo.InvariantCulture, "Player {0} yaw {1} | markers {2} | preview {3}",
                                 player.position, yaw, markers.Length > 0 ? string.Join(" ", markers) : "none",
                                 scene.HoloCopy.gameObject.activeSelf ? "on" : "off");
        }
    }
}
