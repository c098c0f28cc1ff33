/*
 * Tests the battle deciders on their own, without the action sequence. Each decider is built from
 * the scene's camera, input actions and marker config, then mounted on the player. It is queried
 * through Decide, which keeps a decision pending while control presses are made and one engine
 * frame runs. The assertions check the result code, the position or rotation each decider reports,
 * and the decision markers it leaves in the scene.
 */
using System;
using System.Runtime.CompilerServices;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Marker;
using Example;
using Game.Infrastructure.Input;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DeciderTests
    {
        /// <summary>
        /// Faces along +X. Rotations are compared with Unity's == operator, which tolerates tiny
        /// floating-point differences, rather than with Assert.Equal.
        /// </summary>
        private static readonly Quaternion FacingRight = Quaternion.LookRotation(new Vector3(1f, 0f, 0f), Vector3.up);

        private static BattleActionPositionDecider PositionDecider(BattleScene scene) =>
            new BattleActionPositionDecider(new CameraStateMachine(scene.Camera), new InputService(scene.InputActions),
                                            new MarkerManager(scene.MarkerConfig));

        // Asks for a decision, presses the actions, runs a frame and returns the answer.
        private static BattleActionDecisionResult Decide(BattleScene scene, BattleActionDecider decider,
                                                         params ControlActions[] presses)
        {
            // The decision is requested before any press, so it is already pending when the
            // presses and the frame arrive. GetResult rethrows the task's exception if it failed.
            ConfiguredTaskAwaitable<BattleActionDecisionResult>.ConfiguredTaskAwaiter decision = decider.GetDecision().GetAwaiter();

            foreach (ControlActions press in presses)
                scene.Action(press).Press();

            EngineLoop.Frame();
            Assert.True(decision.IsCompleted);

            return decision.GetResult();
        }

        [Fact]
        public void PositionDeciderSelectsTheAimedPointSetsTheFacingWhileRotationIsHeldAndConfirms()
        {
            BattleScene scene = BattleScene.Build();
            BattleActionPositionDecider decider = PositionDecider(scene);
            decider.MountDecider(scene.Player);

            // The test expects the chosen point to stay at (1, 5) while Rotation is held. Aiming
            // at (3, 5) only turns the facing, whose direction (2, 0, 0) is +X.
            scene.Aim(1f, 5f);
            scene.Action(ControlActions.Rotation).Press();
            scene.Aim(3f, 5f);
            scene.Action(ControlActions.Rotation).Release();
            PositionBattleActionDeciderResult selected =
                (PositionBattleActionDeciderResult)Decide(scene, decider, ControlActions.Select);

            Assert.Equal(BattleActionDecisionResultCode.Deciding, selected.ResultCode);
            Assert.Equal(new Vector3(1f, 0f, 5f), selected.Position);
            Assert.True(selected.Rotation == FacingRight);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PlayerDecisionMarker>().Length);
            Assert.Equal(BattleActionDecisionResultCode.Decided, Decide(scene, decider, ControlActions.Confirm).ResultCode);
        }

        [Fact]
        public void PositionDeciderKeepsTheMarkerWhenAimedOffTheFloorCancelsAndMustBeMounted()
        {
            BattleScene scene = BattleScene.Build();
            BattleActionPositionDecider decider = PositionDecider(scene);
            // Assert.Throws matches the exact type, so an unmounted decider must throw a plain
            // Exception and not a subclass.
            Assert.Throws<Exception>(() => decider.GetDecision().GetAwaiter().GetResult());
            decider.MountDecider(scene.Player);

            scene.Aim(1f, 5f);
            // (30, 30) is expected to miss the floor, so the marker must stay at the last point
            // that hit it.
            scene.Aim(30f, 30f);

            Assert.Equal(new Vector3(1f, 0f, 5f), UnityEngine.Object.FindObjectsOfType<PlayerDecisionMarker>()[0].transform.position);
            Assert.Equal(BattleActionDecisionResultCode.CancelDecision, Decide(scene, decider, ControlActions.Cancel).ResultCode);
        }

        [Fact]
        public void RotationDeciderFacesTheAimedPointAndAsIsDecidesOnTheNextFrame()
        {
            BattleScene scene = BattleScene.Build();
            scene.Player.KinematicCharacterMotor.SetPositionAndRotation(new Vector3(1f, 0f, 1f), Quaternion.identity);
            RotationBattleActionDecider decider = new RotationBattleActionDecider(
                new CameraStateMachine(scene.Camera), new InputService(scene.InputActions), new MarkerManager(scene.MarkerConfig));
            decider.MountDecider(scene.Player);

            // From the player at (1, 0, 1), the aimed point (5, 1) lies along (4, 0, 0), so the
            // expected facing is FacingRight.
            scene.Aim(5f, 1f);
            RotationBattleActionDeciderResult result = (RotationBattleActionDeciderResult)Decide(scene, decider, ControlActions.Select);

            Assert.True(result.Rotation == FacingRight);
            // The as-is decider takes no presses and must decide within the single frame that
            // Decide runs.
            Assert.Equal(BattleActionDecisionResultCode.Decided, Decide(scene, new AsIsBattleActionDecider()).ResultCode);
        }
    }
}
