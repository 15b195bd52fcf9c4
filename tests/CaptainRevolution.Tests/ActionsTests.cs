/*
 * Runs actions on fresh ActionObject targets, advances game time with Engine.Run, and checks
 * positions, scales, opacity and callback logs. Each test builds its own objects after the
 * constructor's reset, so no target or action carries over between tests. The Engine collection
 * stops xUnit from running these tests in parallel with others in that collection, which share the
 * same engine. The tests cover eased sequences ending on exact values, stopping by tag, destroying
 * a target, and changing actions from inside a callback.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;
using Xunit;

namespace CaptainRevolution.Tests
{
    // The actions are stepped by the SceneController through the engine stand-in's frames (1/30 s each).
    [Collection("Engine")]
    public class ActionsTests
    {
        public ActionsTests()
        {
            // xUnit creates a new instance for every test, so this runs before each one.
            Engine.LogToConsole = false;
            Engine.Reset();
        }

        /// <summary>
        /// A new GameObject gets an ActionObject added, the component whose RunAction, Position,
        /// Color and transform the tests use.
        /// </summary>
        private static ActionObject NewTarget(string name)
        {
            return new GameObject(name).AddComponent<ActionObject>();
        }

        [Fact]
        public void SequenceOfEasedActionsEndsAtExactValuesCallingEachFunctionOnceInOrder()
        {
            ActionObject target = NewTarget("Target");
            var log = new List<string>();

            // The steps take 0.5 + 0.3 + 0.4 + 0.2 = 1.4 s in all, and whatever the easing, every
            // step is expected to stop exactly on its target.
            target.RunAction(new ActionSequence(
                new ActionEaseExponentialOut(new ActionPositionTo(new Vector3(100f, 50f, 0f), 0.5f)),
                new ActionCallFunc(t => log.Add("moved " + t.Position.x + "," + t.Position.y)),
                new ActionEaseElasticOut(new ActionPositionBy(10f, -20f, 0f, 0.3f), Mathf.PI / 4f),
                new ActionEaseBackIn(new ActionScaleTo(2f, 0.4f, Axes.All)),
                new ActionEaseBounceOut(new ActionOpacityTo(0.25f, 0.2f)),
                new ActionCallFunc(t => log.Add("done"))));

            // At 0.6 s the 0.5 s move is done and its callback read the exact point, 100,50. The
            // "done" callback is still 0.8 s away.
            Engine.Run(0.6f);
            Assert.Equal(new[] { "moved 100,50" }, log);

            // 1.6 s in total passes the 1.4 s the sequence needs. The position is 100+10 by 50-20,
            // so 110 by 30; x and y reach scale 2 and z is expected to stay at 1.
            Engine.Run(1.0f);
            Assert.Equal(new[] { "moved 100,50", "done" }, log);
            Assert.Equal(110f, target.transform.localPosition.x);
            Assert.Equal(30f, target.transform.localPosition.y);
            Assert.Equal(2f, target.transform.localScale.x);
            Assert.Equal(2f, target.transform.localScale.y);
            Assert.Equal(1f, target.transform.localScale.z);
            Assert.Equal(0.25f, target.Color.a);

            // Once the sequence has finished, more time must not call either function again.
            Engine.Run(1.0f);
            Assert.Equal(2, log.Count);
        }

        [Fact]
        public void StoppingByTagDropsOnlyThoseActions()
        {
            ActionObject a = NewTarget("A");
            ActionObject b = NewTarget("B");
            // Both moves carry the same tag, so StopAction on a must leave b's tagged move
            // running: a tag stops actions only on the object it is called on.
            const int tag = 7;

            Alpha.Action moveA = new ActionPositionBy(100f, 0f, 0f, 1f) { Tag = tag };
            Alpha.Action moveB = new ActionPositionBy(100f, 0f, 0f, 1f) { Tag = tag };
            a.RunAction(moveA);
            a.RunAction(new ActionScaleTo(3f, 1f));
            b.RunAction(moveB);

            // At 0.5 s of a 1 s move, a has covered about 50 of its 100 units. The 40 to 60 range
            // allows for time advancing in whole frames.
            Engine.Run(0.5f);
            a.StopAction(tag);
            float stoppedAt = a.transform.localPosition.x;
            // a's untagged scale reaches 3 and b's move reaches 100, while a stays where it was
            // stopped.
            Engine.Run(1.0f);

            Assert.InRange(stoppedAt, 40f, 60f);
            Assert.Equal(stoppedAt, a.transform.localPosition.x);
            Assert.Equal(3f, a.transform.localScale.x);
            Assert.Equal(100f, b.transform.localPosition.x);
        }

        [Fact]
        public void DestroyingTheTargetDropsOnlyItsActions()
        {
            ActionObject doomed = NewTarget("Doomed");
            ActionObject kept = NewTarget("Kept");
            GameObject wrapped = new GameObject("Wrapped");
            int doomedCalls = 0, keptCalls = 0, wrappedCalls = 0;

            // Each callback waits 0.5 s. The wrapped one runs on a plain GameObject through
            // ActionTransformTarget instead of an ActionObject.
            doomed.RunAction(new ActionSequence(new ActionDelay(0.5f), new ActionCallFunc(t => doomedCalls++)));
            kept.RunAction(new ActionSequence(new ActionDelay(0.5f), new ActionCallFunc(t => keptCalls++)));
            new ActionTransformTarget(wrapped.transform).RunAction(
                new ActionSequence(new ActionDelay(0.5f), new ActionCallFunc(t => wrappedCalls++)));

            Engine.Run(0.2f);
            // Destroying at 0.2 s, before the delays end, must keep those two callbacks from ever
            // firing while the kept one fires once.
            Object.Destroy(doomed.gameObject);
            Object.Destroy(wrapped);
            Engine.Run(1.0f);

            Assert.Equal(0, doomedCalls);
            Assert.Equal(0, wrappedCalls);
            Assert.Equal(1, keptCalls);
        }

        [Fact]
        public void ActionsChangedFromACallbackTakeEffectSafely()
        {
            ActionObject target = NewTarget("Target");
            var log = new List<string>();

            // The first function stops everything on the target (the rest of its sequence too) and runs a new action.
            target.RunAction(new ActionSequence(
                new ActionCallFunc(t =>
                {
                    log.Add("first");
                    // This runs while the target's sequence is being stepped. The rest of that
                    // sequence and the other running action must be dropped, and the action
                    // started on the next line must survive.
                    t.StopAllActions();
                    t.RunAction(new ActionSequence(new ActionDelay(0.1f), new ActionCallFunc(u => log.Add("new"))));
                }),
                new ActionCallFunc(t => log.Add("never"))));
            // This second action would log after 0.1 s, but the first callback's StopAllActions
            // drops it.
            target.RunAction(new ActionSequence(new ActionDelay(0.1f), new ActionCallFunc(t => log.Add("stopped too"))));

            // Within 0.5 s the new action's 0.1 s delay passes, so only "first" and "new" are
            // logged.
            Engine.Run(0.5f);
            Assert.Equal(new[] { "first", "new" }, log);

            // ActionDestroy at the end of a sequence removes the object it names.
            target.RunAction(new ActionSequence(new ActionScaleTo(0f, 0.2f), new ActionDestroy(target)));
            // Scaling to zero takes 0.2 s before ActionDestroy. A destroyed Unity object compares
            // equal to null, which is what the assertion uses.
            Engine.Run(0.5f);
            Assert.True(target == null);
        }
    }
}
