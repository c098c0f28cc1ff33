/*
 * xUnit tests that run battle actions directly, bypassing the deciders and the entry point. Each
 * test builds a fresh scene with no action list, mounts an action with a hand-made decider result,
 * and ticks it through Frames.Play, checking the tick count it reports. Move is checked against
 * the navmesh layout BattleScene builds: a straight walk, a corner, a point within stopping
 * distance, and a point off the mesh. Wait and None are checked for their length, and Stugger for
 * the config it picks, its animation state and its knockback.
 */
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ActionTests
    {
        /// <summary>
        /// Facing +x, used as the chosen end rotation of every move, so the final facing can be
        /// told apart from the walking direction.
        /// </summary>
        private static readonly Quaternion FacingRight = Quaternion.LookRotation(new Vector3(1f, 0f, 0f), Vector3.up);

        /// <summary>
        /// Plays at most firstTicks ticks, checks the facing if the move is still going, then plays
        /// to the end and returns the total number of ticks.
        /// </summary>
        private static (BattleActionData Data, int Ticks) Move(BattleScene scene, Vector3 point, int firstTicks = 1000)
        {
            BattleActionMove move = new BattleActionMove();
            PositionBattleActionDeciderResult result = new PositionBattleActionDeciderResult
                                                       {
                                                           Position = point,
                                                           Rotation = FacingRight
                                                       };
            BattleActionData data = move.MountAndGetFrames(scene.Player, result);
            int ticks = Frames.Play(move, scene.Player, result, data, firstTicks);

            // Facing the way while walking straight.
            if (!data.Finished)
                Assert.True(scene.Player.transform.rotation == Quaternion.LookRotation(point, Vector3.up));

            // The second Play has no cap and continues from the same data until the move finishes.
            return (data, ticks + Frames.Play(move, scene.Player, result, data));
        }

        [Fact]
        public void MoveWalksStraightToAVisiblePointFacingTheWayAndEndsFacingTheChosenRotation()
        {
            BattleScene scene = BattleScene.Build();

            (BattleActionData data, int ticks) = Move(scene, new Vector3(1f, 0f, 5f), 5);

            // Two corners, start and end, mean a straight path.
            Assert.Equal(2, ((MovementBattleActionData)data).Corners.Length);
            // Allows the tick count to differ from the planned frames by up to 2 either way.
            Assert.InRange(ticks, data.TotalFrames - 2, data.TotalFrames + 2);
            Frames.Near(new Vector3(1f, 0f, 5f), scene.Player.KinematicCharacterMotor.TransientPosition, 0.15f);
            Assert.True(scene.Player.transform.rotation == FacingRight);
        }

        [Fact]
        public void MoveGoesRoundTheCornerOfTheNavMesh()
        {
            BattleScene scene = BattleScene.Build();

            (BattleActionData data, _) = Move(scene, new Vector3(8f, 0f, 8f));

            // More than two corners means the path turns, because (8, 0, 8) cannot be reached in a
            // straight line on this mesh.
            Assert.True(((MovementBattleActionData)data).Corners.Length > 2);
            Assert.True(data.Finished);
            Frames.Near(new Vector3(8f, 0f, 8f), scene.Player.transform.position, 0.15f);
        }

        [Fact]
        public void MoveToAPointWithinStoppingDistanceOnlyTurns()
        {
            BattleScene scene = BattleScene.Build();

            (BattleActionData data, int ticks) = Move(scene, new Vector3(0.1f, 0f, 0f));

            // A point 0.1 away counts as already reached: the player only turns, takes exactly
            // TotalFrames ticks and stays at the origin.
            Assert.True(((MovementBattleActionData)data).IsRotateOnly);
            Assert.Equal(data.TotalFrames, ticks);
            Assert.Equal(Vector3.zero, scene.Player.transform.position);
            Assert.True(scene.Player.transform.rotation == FacingRight);
        }

        [Fact]
        public void MoveOffTheNavMeshHasNoFramesAndFinishesOnTheFirstTick()
        {
            BattleScene scene = BattleScene.Build();

            (BattleActionData data, int ticks) = Move(scene, new Vector3(8f, 0f, 0f));

            // Zero planned frames, yet the move still needs one tick to finish, and the player
            // does not move.
            Assert.Equal(0, data.TotalFrames);
            Assert.Equal(1, ticks);
            Assert.Equal(Vector3.zero, scene.Player.transform.position);
        }

        [Fact]
        public void WaitFinishesOnItsHundredTwentiethTickAndNoneOnItsFirst()
        {
            BattleScene scene = BattleScene.Build();
            BattleActionWait wait = new BattleActionWait();
            BattleActionNone none = new BattleActionNone();
            AsIsBattleActionDeciderResult result = new AsIsBattleActionDeciderResult();

            BattleActionData waitData = wait.MountAndGetFrames(scene.Player, result);
            // Still unfinished after 119 ticks and finished on the 120th, which is 2 seconds at
            // the 1/60 step.
            Frames.Play(wait, scene.Player, result, waitData, 119);
            Assert.False(waitData.Finished);
            Assert.Equal(1, Frames.Play(wait, scene.Player, result, waitData));

            // None needs a single tick.
            Assert.Equal(1, Frames.Play(none, scene.Player, result, none.MountAndGetFrames(scene.Player, result)));
        }

        [Fact]
        public void StuggerTakesItsConfigPlaysStuggerAndIsKnockedBackFacingAgainstTheBlow()
        {
            BattleScene scene = BattleScene.Build();
            // The Wait config comes first in the list, so the 30 frames asserted below show that
            // Stugger picks the config whose ActionType is Stugger, not the first one.
            BattleActionParameters waitConfig = ScriptableObject.CreateInstance<BattleActionParameters>();
            waitConfig.ActionType = BattleActionType.Wait;
            waitConfig.TotalFrames = 90;
            BattleActionStugger stugger = new BattleActionStugger(
                new MultipleConfig<BattleActionParameters>(new[] { waitConfig, scene.StuggerConfig }));
            AsIsBattleActionDeciderResult result = new AsIsBattleActionDeciderResult();
            StuggerActionData data = (StuggerActionData)stugger.MountAndGetFrames(scene.Player, result);
            // Set after mounting and before any tick: a blow toward +x that pushes 2 units at
            // speed 6.
            data.KnockbackDirection = new Vector3(1f, 0f, 0f);
            data.KnockbackDistance = 2f;
            data.KnockbackSpeed = 6f;

            Frames.Play(stugger, scene.Player, result, data, 10);
            // Read after 10 of the 30 ticks, while the action is still running.
            int stuggerState = scene.Player.animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
            int ticks = 10 + Frames.Play(stugger, scene.Player, result, data);

            Assert.Equal(30, data.TotalFrames);
            Assert.Equal(30, ticks);
            Assert.Equal(Animator.StringToHash("Stugger"), stuggerState);
            // Pushed 2 units along +x from the origin while turning to face -x, against the blow.
            Frames.Near(new Vector3(2f, 0f, 0f), scene.Player.transform.position, 0.001f);
            Assert.True(scene.Player.transform.rotation == Quaternion.LookRotation(new Vector3(-1f, 0f, 0f), Vector3.up));
        }
    }
}
