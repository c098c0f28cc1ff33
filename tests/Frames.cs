/*
 * Frame helpers shared by the battle tests: Play steps one action at 1/60 s per tick, and Near
 * compares positions within a tolerance. Test parallelization is turned off for the assembly
 * because the tests swap Console.Out and drive the shared engine and physics loop.
 */
using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Frames
    {
        public const float Step = 1f / 60f;

        // Ticks the action the way the game steps a frame; returns the number of ticks until it finished.
        public static int Play(BattleAction action, EntityProperties entity, BattleActionDecisionResult result,
                               BattleActionData data, int limit = 1000)
        {
            int ticks = 0;

            // Stops at the limit so that an action which never sets Finished cannot hang the test.
            // A return equal to the limit may mean the action did not finish.
            while (!data.Finished && ticks < limit)
            {
                action.Tick(Step, entity, result, data);
                entity.animator.Update(Step);
                Physics.Simulate(Step);
                ticks++;
            }

            return ticks;
        }

        public static void Near(Vector3 expected, Vector3 actual, float tolerance)
        {
            Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, was {actual}");
        }
    }
}
