/*
 * Drives a built battle scene frame by frame through the engine loop to check the move preview and
 * the confirmed action sequence end to end. Each test builds its scene, aims and presses control
 * actions, advances EngineLoop frames, and then inspects the player's position, the holo copy, the
 * ghost object, the material tint or the captured console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Code.OfficeGame.BattleMode.Actions;
using Example;
using Game.Infrastructure.Input;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BattleModeTests
    {
        /// <summary>
        /// Looked up once so that Tint can read the albedo colour from a property block by ID.
        /// </summary>
        private static readonly int AlbedoColorId = Shader.PropertyToID("_AlbedoColor");

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                EngineLoop.Frame();
        }

        /// <summary>
        /// Reads only the green channel of the first skinned renderer's albedo override. The
        /// preview test expects 0.85 while previewing and 0 after cancelling.
        /// </summary>
        private static float Tint(BattleScene scene)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            scene.Player.GetComponentsInChildren<SkinnedMeshRenderer>()[0].GetPropertyBlock(block);

            return block.GetColor(AlbedoColorId).g;
        }

        [Fact]
        public void PreviewPlaysTheMoveOverAndOverWithTheGhostAndPutsEverythingBackWhenCancelled()
        {
            BattleScene scene = BattleScene.Build(BattleActionType.Move);
            Frames(1);
            scene.Aim(1f, 5f);
            scene.Action(ControlActions.Select).Press();
            Frames(2);

            Assert.True(scene.HoloCopy.gameObject.activeSelf);
            Assert.NotNull(GameObject.Find("Player_SnapshotGhost"));
            Assert.Equal(0.85f, Tint(scene));
            List<float> distances = new List<float>();

            // Records eighty frames of distance from the origin. The aimed point (1, 5) lies about
            // 5.1 away, so the peak must pass 4.5. A later sample under 0.2 marks the preview
            // restarting, and a value over 1 after that shows it moving again.
            for (int i = 0; i < 80; i++)
            {
                Frames(1);
                distances.Add(scene.Player.transform.position.magnitude);
            }

            int farthest = distances.IndexOf(distances.Max());
            int restarted = distances.FindIndex(farthest, x => x < 0.2f);
            Assert.True(distances[farthest] > 4.5f);
            Assert.True(restarted > farthest && distances.Skip(restarted).Max() > 1f);

            scene.Action(ControlActions.Cancel).Press();
            Frames(3);

            Assert.Equal(Vector3.zero, scene.Player.transform.position);
            Assert.False(scene.HoloCopy.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Player_SnapshotGhost"));
            Assert.Equal(0f, Tint(scene));
        }

        [Fact]
        public void TheStartWalksToTheConfirmedPointThenPlaysWaitStuggerAndNone()
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            // Console output is captured because the actions' progress is checked only through
            // their logged lines. The finally block puts the original writer back.
            Console.SetOut(log);

            try
            {
                BattleScene scene = BattleScene.Build(BattleActionType.Move, BattleActionType.Wait,
                                                      BattleActionType.Stugger, BattleActionType.None);
                Frames(1);
                scene.Aim(1f, 5f);
                scene.Action(ControlActions.Select).Press();
                Frames(10);
                scene.Action(ControlActions.Confirm).Press();
                Frames(40);

                // Qualified with the namespace because, inside this class, the name Frames
                // resolves to the private helper method and not to the Frames class.
                Tests.Frames.Near(new Vector3(1f, 0f, 5f), scene.Player.transform.position, 0.15f);

                Frames(200);

                foreach (string action in new[] { "Move", "Wait", "Stugger", "None" })
                {
                    Assert.Contains($"{action}: Decided", log.ToString());
                    Assert.Contains($"{action}: finished", log.ToString());
                }
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
