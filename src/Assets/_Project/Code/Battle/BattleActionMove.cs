/*
 * Moves or turns a battle entity toward a position-and-rotation decision over a planned number of
 * frames. MountAndGetFrames runs once per decision. It reads the motor's pose and picks a
 * rotate-only plan when the target is inside the stopping distance. Otherwise it snaps both ends
 * onto the NavMesh and stores either a direct two-point route or the NavMesh path corners, then
 * estimates TotalFrames from the path length. Tick then advances that MovementBattleActionData,
 * feeding AI inputs to the MovementController until the target is reached, and sets Finished.
 * Finish zeroes velocity and input and freezes the controller, and Tick unfreezes it at the start
 * of every step.
 */
#region

using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using UnityEngine;
using UnityEngine.AI;

#endregion

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionMove : BattleAction
    {
        /// <summary>
        /// Horizontal radius, in world units, inside which a corner counts as reached and the
        /// target counts as already occupied. It is also subtracted from the path length when
        /// frames are estimated.
        /// </summary>
        private const float StoppingDistance = 0.15f;

        /// <summary>
        /// Within this horizontal distance of the final corner, the entity faces the decision's
        /// final rotation instead of its travel direction.
        /// </summary>
        private const float RotateDistance = 1f;

        /// <summary>
        /// Largest distance NavMesh.SamplePosition may search from the entity and from the target;
        /// if either has no NavMesh that close, the move gets zero frames.
        /// </summary>
        private const float NavMeshSampleRadius = 1.5f;

        private const float TurnSpeedDegPerSec = 720f;

        /// <summary>
        /// The hash is recomputed on every read; it is only used once per move, to blend into
        /// walking.
        /// </summary>
        private int MoveStateHash => Animator.StringToHash("WalkBlend");

        public override BattleActionType ActionType => BattleActionType.Move;

        public override DeciderType DeciderType => DeciderType.Position;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
                                                           BattleActionDecisionResult result)
        {
            MovementBattleActionData
                data = new MovementBattleActionData();

            // The cast relies on this action's decider being a position decider; any other result
            // type throws InvalidCastException here, whereas Tick checks the type instead.
            PositionBattleActionDeciderResult positionResult = (PositionBattleActionDeciderResult)result;
            Vector3 currentPosition = entity.KinematicCharacterMotor.TransientPosition;
            Vector3 targetPosition = positionResult.Position;

            // Height is dropped, so a target on a step or slope is compared by ground distance
            // only.
            Vector3 directVector = targetPosition - currentPosition;
            directVector.y = 0f;

            Debug.DrawLine(currentPosition, targetPosition, Color.red, 5f);

            float distance = directVector.magnitude;

            if (distance <= StoppingDistance)
            {
                data.IsRotateOnly = true;
                data.Corners = null;

                float angleDiff = Quaternion.Angle(entity.KinematicCharacterMotor.TransientRotation,
                                                   positionResult.Rotation);

                // A turn under 1 degree gets 0 frames; if Tick still runs, its first call snaps to
                // the target rotation, because CurrentFrame 1 already reaches TotalFrames 0.
                if (angleDiff < 1f)
                {
                    data.TotalFrames = 0;
                }
                else
                {
                    // ~12 градусов за фрейм (720 градусов/сек при 60 фреймах/сек)
                    float degPerFrame = TurnSpeedDegPerSec * (1f / 60f);

                    // Example: a 90 degree turn at 12 degrees per frame gives ceil(7.5) = 8
                    // frames, while a 5 degree turn gives 1 and is raised to the minimum of 2.
                    data.TotalFrames = Mathf.Max(2, Mathf.CeilToInt(angleDiff / degPerFrame));
                }

                return data;
            }

            // Ищем ближайшую проходимую точку на NavMesh для старта и цели
            bool hasStart = NavMesh.SamplePosition(currentPosition,
                                                   out NavMeshHit startHit,
                                                   NavMeshSampleRadius,
                                                   NavMesh.AllAreas);

            bool hasTarget = NavMesh.SamplePosition(targetPosition,
                                                    out NavMeshHit targetHit,
                                                    NavMeshSampleRadius,
                                                    NavMesh.AllAreas);

            // If either end is off the NavMesh, the data is returned with 0 frames and Corners
            // null; Tick treats it as a route with no corners, snaps to the target rotation and
            // finishes on its first call.
            if (!hasStart || !hasTarget)
            {
                data.TotalFrames = 0;

                return data;
            }

            Vector3 safeStart = startHit.position;
            Vector3 safeTarget = targetHit.position;

            // Если между точками есть прямая видимость по NavMesh — идём напрямую,
            // иначе строим путь по углам.
            bool straightLine = !NavMesh.Raycast(safeStart, safeTarget, out _, NavMesh.AllAreas);

            if (straightLine)
            {
                // The route starts at the motor's real position rather than the sampled start, so
                // the entity never first steps onto the snapped point. The index starts at 1
                // because corner 0 is where the entity already stands.
                data.Corners = new[] { currentPosition, safeTarget };
                data.CurrentCornerIndex = 1;
                data.TotalFrames = CalculatePathFrames(data.Corners, entity.MovementController);

                return data;
            }

            // Если есть препятствие — строим путь по углам NavMesh
            NavMeshPath path = new NavMeshPath();

            bool pathCalculated = NavMesh.CalculatePath(safeStart,
                                                        safeTarget,
                                                        NavMesh.AllAreas,
                                                        path);

            // Only a complete path with at least a start and an end is used; partial or invalid
            // paths give 0 frames.
            if (pathCalculated && path.status == NavMeshPathStatus.PathComplete
                               && path.corners.Length > 1)
            {
                // The ends are replaced as in the direct case: start at the actual position, end
                // at the sampled target.
                path.corners[0] = currentPosition;
                path.corners[path.corners.Length - 1] = safeTarget;

                data.Corners = path.corners;
                data.CurrentCornerIndex = 1;

                data.TotalFrames = CalculatePathFrames(data.Corners, entity.MovementController);
            }
            else
            {
                data.TotalFrames = 0;
            }

            return data;
        }

        /// <summary>
        /// Leaves the entity frozen with no velocity or input, so nothing moves it between actions.
        /// </summary>
        public override void Finish(EntityProperties entity, BattleActionData actionData,
                                    BattleActionDecisionResult result)
        {
            entity.KinematicCharacterMotor.BaseVelocity = Vector3.zero;
            entity.MovementController.Freeze = true;
            entity.MovementController.InternalVelocityAdd = Vector3.zero;
            entity.MovementController.MoveInputVector = Vector3.zero;

            Debug.Log($"{entity.GetEntityId()} is frozen");
        }

        public override void Tick(float tickDelta, EntityProperties entity,
                                  BattleActionDecisionResult battleActionDecisionResult,
                                  BattleActionData battleActionData)
        {
            // Mismatched data or decision types end the action at once instead of throwing.
            if (battleActionData is not MovementBattleActionData
                                                            movementData ||
                battleActionDecisionResult is not PositionBattleActionDeciderResult positionResult)
            {
                battleActionData.Finished = true;

                return;
            }

            MovementController movementController = entity.MovementController;
            // Freeze may have been set by Finish or by a restored snapshot, so it is cleared on
            // every tick.
            movementController.Freeze = false;

            // ЛОГИКА ЧИСТОГО ПОВОРОТА ТЕЛА
            if (movementData.IsRotateOnly)
            {
                movementData.CurrentFrame++;

                // Угол до цели на текущем фрейме
                float angleToTarget = Quaternion.Angle(movementController.Motor.TransientRotation,
                                                       positionResult.Rotation);

                // Оставшееся количество фреймов (включая текущий), на которое делим оставшийся угол
                int remainingFrames = Mathf.Max(1, movementData.TotalFrames - movementData.CurrentFrame + 1);
                float stepAngle = angleToTarget / remainingFrames;

                Quaternion currentRotation = Quaternion.RotateTowards(movementController.Motor.TransientRotation,
                                                                      positionResult.Rotation,
                                                                      stepAngle);

                entity.KinematicCharacterMotor.SetRotation(currentRotation, true);

                // Полностью гасим движение, оставляя только поворот
                StopMovementAndFinish(movementController);

                // Завершаем по истечении фреймов или при достижении целевого угла
                if (movementData.CurrentFrame >= movementData.TotalFrames || angleToTarget <= 0.5f)
                {
                    entity.KinematicCharacterMotor.SetRotation(positionResult.Rotation, true);
                    battleActionData.Finished = true;
                }

                return;
            }

            // Catches data from the off-mesh case and routes whose corners have all been passed.
            if (movementData.Corners == null || movementData.CurrentCornerIndex >= movementData.Corners.Length)
            {
                entity.KinematicCharacterMotor.SetRotation(positionResult.Rotation, true);
                StopMovementAndFinish(movementController);
                battleActionData.Finished = true;

                return;
            }

            // ЛОГИКА ДВИЖЕНИЯ ПО ПУТИ
            if (!movementData.WasStarted)
            {
                movementData.WasStarted = true;
                entity.animator.CrossFadeInFixedTime(MoveStateHash, 1.0f / 6.0f);
            }

            Vector3 currentPosition = entity.KinematicCharacterMotor.TransientPosition;

            // Пропускаем углы, попавшие в радиус остановки (15 см), и переходим к следующей точке
            while (movementData.CurrentCornerIndex < movementData.Corners.Length)
            {
                Vector3 directionToCorner = movementData.Corners[movementData.CurrentCornerIndex] - currentPosition;
                directionToCorner.y = 0f;

                if (directionToCorner.sqrMagnitude <= StoppingDistance * StoppingDistance)
                {
                    movementData.CurrentCornerIndex++;
                }
                else
                {
                    break;
                }
            }

            if (movementData.CurrentCornerIndex >= movementData.Corners.Length)
            {
                entity.KinematicCharacterMotor.SetRotation(positionResult.Rotation, true);
                StopMovementAndFinish(movementController);
                battleActionData.Finished = true;

                return;
            }

            // Целевая точка движения — следующий угол пути.
            Vector3 targetPointPosition = movementData.Corners[movementData.CurrentCornerIndex];
            Vector3 directVector = targetPointPosition - currentPosition;
            directVector.y = 0f;

            float distanceToTargetPoint = directVector.magnitude;

            // Guards against dividing by a near-zero distance; a zero vector means no movement
            // input.
            Vector3 moveDir = distanceToTargetPoint > 0.0001f
                                  ? directVector / distanceToTargetPoint
                                  : Vector3.zero;

            bool isFinalCorner = movementData.CurrentCornerIndex == movementData.Corners.Length - 1;
            // Example: with the final corner 0.6 units away, less than RotateDistance 1, the
            // entity already turns to the final facing while it is still walking in.
            bool isPointReachedByRotationOnly = isFinalCorner && distanceToTargetPoint < RotateDistance;

            // Distance covered this tick at full stable speed.
            float moveSpeed = movementController.MaxStableMoveSpeed * tickDelta;

            // Замедляемся перед финальным углом, только если иначе перелетим точку за этот тик
            float moveSpeedForFrame = isFinalCorner && distanceToTargetPoint < moveSpeed && moveSpeed > 0f
                                          ? distanceToTargetPoint / moveSpeed
                                          : 1f;

            // Priority: final facing near the end of the route, then the travel direction, then
            // the current rotation when there is no direction.
            Quaternion lookRotation = isPointReachedByRotationOnly
                                          ? positionResult.Rotation
                                          : moveDir.sqrMagnitude > 0.0001f
                                              ? Quaternion
                                                  .LookRotation(moveDir,
                                                                movementController
                                                                   .Motor
                                                                   .CharacterUp)
                                              : movementController.Motor.TransientRotation;

            AICharacterInputs
                inputs = new AICharacterInputs
                         {
                             MoveVector = moveDir * moveSpeedForFrame,
                             Look = lookRotation
                         };

            movementController.SetInputs(ref inputs);

            // Остановка в пределах 15 см от финальной точки
            Vector3 updatedPosition = movementController.Motor.TransientPosition;
            Vector3 remainingFinalVector = movementData.Corners[movementData.Corners.Length - 1] - updatedPosition;
            remainingFinalVector.y = 0f;

            if (isFinalCorner && remainingFinalVector.sqrMagnitude <= StoppingDistance * StoppingDistance)
            {
                entity.KinematicCharacterMotor.SetRotation(positionResult.Rotation, true);
                StopMovementAndFinish(movementController);
                battleActionData.Finished = true;
            }
        }

        /// <summary>
        /// Zeroes move input and base velocity and keeps the current facing; it does not set
        /// Finished, so callers do that themselves.
        /// </summary>
        private void StopMovementAndFinish(MovementController movementController)
        {
            AICharacterInputs
                stopInputs = new AICharacterInputs
                             {
                                 MoveVector = Vector3.zero,
                                 Look = movementController.Motor.TransientRotation
                             };

            movementController.SetInputs(ref stopInputs);
            movementController.Motor.BaseVelocity = Vector3.zero;
        }

        /// <summary>
        /// Sums the horizontal segment lengths and divides by the distance covered in one 1/60 s
        /// frame. Example: segments of 2 and 1 give 3, minus 0.15 is 2.85; at speed 6 that is 0.1
        /// per frame, so ceil(28.5) = 29 frames. The count matches Tick only when ticks are 1/60 s
        /// long.
        /// </summary>
        private int CalculatePathFrames(Vector3[] corners, MovementController movementController)
        {
            if (corners == null || corners.Length < 2)
            {
                return 0;
            }

            float totalPathDistance = 0f;

            for (int i = 1; i < corners.Length; i++)
            {
                Vector3 dir = corners[i] - corners[i - 1];
                dir.y = 0f;
                totalPathDistance += dir.magnitude;
            }

            // Вычитаем радиус зоны остановки, так как персонаж останавливается в 15 см до финальной цели
            float adjustedDistance = Mathf.Max(0f, totalPathDistance - StoppingDistance);

            // Дистанция, пройденная за 1 фрейм (в мире 1 шаг = 1/60 сек)
            float distancePerFrame = movementController.MaxStableMoveSpeed * (1f / 60f);

            // With zero or negative speed the division would be meaningless, so 0 frames are
            // returned.
            if (distancePerFrame <= 0.0001f)
            {
                return 0;
            }

            return Mathf.Max(1, Mathf.CeilToInt(adjustedDistance / distancePerFrame));
        }
    }
}
