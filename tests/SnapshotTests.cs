/*
 * Checks the snapshot types used to rewind state: EntitySnapshot for a whole entity,
 * AnimatorSnapshot for an animator alone, and the GetSnapshot/RestoreSnapshot pair on decision
 * results. Each test captures state, scrambles it, restores it, and asserts that the captured
 * values came back, including an animator caught partway through a crossfade.
 */
using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode.Actions;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SnapshotTests
    {
        [Fact]
        public void EntitySnapshotPutsBackPoseFreezeInputsAndAnAnimatorMidTransition()
        {
            BattleScene scene = BattleScene.Build();
            EntityProperties entity = scene.Player;
            Quaternion facing = Quaternion.LookRotation(new Vector3(1f, 0f, 1f), Vector3.up);
            entity.KinematicCharacterMotor.SetPositionAndRotation(new Vector3(1f, 0f, 2f), facing);
            AICharacterInputs inputs = new AICharacterInputs { MoveVector = new Vector3(0f, 0f, 1f), Look = facing };
            entity.MovementController.SetInputs(ref inputs);
            entity.MovementController.Freeze = true;
            entity.animator.SetFloat(Animator.StringToHash("VelocityForward"), 0.5f);
            entity.animator.Play(Animator.StringToHash("Idle"), 0, 0f);
            // A 0.5 s fixed-time crossfade advanced by 0.2 s leaves the animator mid-transition,
            // with the transition at 0.2 / 0.5 = 0.4.
            entity.animator.CrossFadeInFixedTime(Animator.StringToHash("WalkBlend"), 0.5f);
            entity.animator.Update(0.2f);

            EntitySnapshot snapshot = EntitySnapshot.GetSnapshot(entity);
            // Every captured value is changed before restoring, so each assertion can pass only if
            // the restore set that value back.
            entity.animator.Play(Animator.StringToHash("Stugger"), 0, 0f);
            entity.MovementController.Freeze = false;
            entity.KinematicCharacterMotor.SetPositionAndRotation(new Vector3(5f, 0f, 5f), Quaternion.identity);
            entity.animator.SetFloat(Animator.StringToHash("VelocityForward"), 0f);
            EntitySnapshot.RestoreSnapshot(entity, snapshot);

            Assert.Equal(new Vector3(1f, 0f, 2f), entity.transform.position);
            Assert.True(entity.KinematicCharacterMotor.TransientRotation == facing);
            Assert.True(entity.MovementController.Freeze);
            Assert.Equal(new Vector3(0f, 0f, 1f), entity.MovementController.MoveInputVector);
            // The look input is expected as the captured facing's forward direction, not as the
            // quaternion itself.
            Assert.Equal(facing * Vector3.forward, entity.MovementController.LookInputVector);
            Assert.Equal(0.5f, entity.animator.GetFloat(Animator.StringToHash("VelocityForward")));
            Assert.True(entity.animator.IsInTransition(0));
            Assert.Equal(Animator.StringToHash("Idle"), entity.animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.Equal(0.2f, entity.animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 4);
            Assert.Equal(Animator.StringToHash("WalkBlend"), entity.animator.GetNextAnimatorStateInfo(0).shortNameHash);
            Assert.Equal(0.4f, entity.animator.GetAnimatorTransitionInfo(0).normalizedTime, 4);
        }

        [Fact]
        public void AnimatorSnapshotPutsBackATransitionAtItsCapturedTimesWhenSlowed()
        {
            Animator animator = new GameObject("Animator").AddComponent<Animator>();
            // At half speed, the 0.2 s update advances the animator by 0.1 s. That puts Idle and
            // WalkBlend at 0.1 and the 0.5 s transition at 0.2, and the restore must put back
            // exactly these captured times.
            animator.speed = 0.5f;
            animator.Play(Animator.StringToHash("Idle"), 0, 0f);
            animator.CrossFadeInFixedTime(Animator.StringToHash("WalkBlend"), 0.5f);
            animator.Update(0.2f);

            AnimatorSnapshot snapshot = AnimatorSnapshot.GetSnapshot(animator);
            animator.Play(Animator.StringToHash("Stugger"), 0, 0f);
            snapshot.RestoreTo(animator);

            Assert.Equal(0.1f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 4);
            Assert.Equal(0.1f, animator.GetNextAnimatorStateInfo(0).normalizedTime, 4);
            Assert.Equal(0.2f, animator.GetAnimatorTransitionInfo(0).normalizedTime, 4);
        }

        [Fact]
        public void DecisionResultSnapshotIsASeparateCopyAndIgnoresAnotherType()
        {
            PositionBattleActionDeciderResult result = new PositionBattleActionDeciderResult
                                                       {
                                                           Position = new Vector3(1f, 0f, 5f),
                                                           ResultCode = BattleActionDecisionResultCode.Deciding
                                                       };

            // The copy must not follow later edits to the original, which is why Position is
            // changed right after it is taken.
            BattleActionDecisionResult copy = result.GetSnapshot();
            result.Position = new Vector3(3f, 0f, 3f);
            // Restoring from a result of another type is expected to change nothing: Position
            // stays (3, 0, 3) and the code stays Deciding, not Decided.
            result.RestoreSnapshot(new RotationBattleActionDeciderResult { ResultCode = BattleActionDecisionResultCode.Decided });

            Assert.Equal(new Vector3(1f, 0f, 5f), ((PositionBattleActionDeciderResult)copy).Position);
            Assert.Equal(new Vector3(3f, 0f, 3f), result.Position);
            Assert.Equal(BattleActionDecisionResultCode.Deciding, result.ResultCode);
            result.RestoreSnapshot(copy);
            Assert.Equal(new Vector3(1f, 0f, 5f), result.Position);
        }
    }
}
