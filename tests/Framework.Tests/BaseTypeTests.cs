/*
 * Exercises the framework's small value and helper types. These include result objects, request
 * callbacks, factory and getter/setter wrappers, LogicLock, comparisons, progress, Optional,
 * ActionScope and value proxies. It also checks SimpleConditionHandler, using Flag and Act as its
 * condition and action.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FrameworkNs;
using UnityEngine;
using Xunit;

namespace Framework.Tests
{
    public class BaseTypeTests : TestBase
    {
        [Fact]
        public void ResultsRequestCallbacksAndDelegateWrappers()
        {
            IResult result = new Result(false, true);
            Assert.False(result.IsSucceed);
            // With these constructor arguments the failed result still carries a non-null message.
            Assert.NotNull(result.Message);
            IResult typed = new Result<int> { IsSucceed = true, Data = 7 };
            Assert.Equal(7, typed.Data);

            var log = new List<string>();
            var request = new RequestCallback(() => log.Add("ok"), reason => log.Add(reason), () => log.Add("end"));
            request.Succeed();
            request.Failed("no");
            request.Overdue();
            request.Succeed();
            var typedRequest = new RequestCallback<int>(v => log.Add(v.ToString()), null);
            typedRequest.Succeed(5);
            typedRequest.Overdue();
            typedRequest.Failed("late");
            // Traced: Succeed logs "ok" then "end", and Failed logs "no" then "end". After
            // Overdue, the later Succeed adds nothing. On the typed request, Succeed(5) logs "5",
            // and Overdue and Failed("late") add nothing.
            Assert.Equal(new[] { "ok", "end", "no", "end", "5" }, log);

            new UserDataCallback<string, int>("u", (u, p) => log.Add(u + p)).Invoke(1);
            // The user data "u" is passed together with the invoke argument 1, giving "u1".
            Assert.Equal("u1", log[^1]);
            Assert.Equal(typeof(Locker), ((IFactory)new CommonFactory<Locker>(() => null)).ProductType);
            Assert.Equal("t", ((IGetter)new TextGetter { Value = "t" }).GetObject());
            var stored = 0;
            ((ISetter)new PropertyAccessor<int>(() => stored, v => stored = v)).SetObject(3);
            Assert.Equal(3, stored);
        }

        [Fact]
        public void LogicLockStaysLockedUntilItsLastLockerLeaves()
        {
            var logicLock = new LogicLock();
            var states = new List<bool>();
            logicLock.LockStateChanged += states.Add;
            var locker = new Locker("ui");
            logicLock += locker;
            logicLock += "other";
            logicLock.Lock(locker);
            Assert.True(locker.IsLock && logicLock.IsLocked);
            // Removing the locker also releases its own lock, yet the LogicLock stays locked while
            // "other" is still registered.
            logicLock -= locker;
            Assert.False(locker.IsLock);
            Assert.True(logicLock.IsLocked);
            logicLock.Unlock(locker);
            logicLock -= "other";
            Assert.False(logicLock.IsLocked);
            logicLock.Lock(locker);
            logicLock.ResetLock();
            Assert.False(locker.IsLock || logicLock.IsLocked);
            // The event fires only when the locked state changes: locked by Lock, unlocked when
            // "other" leaves, locked again, then unlocked by ResetLock.
            Assert.Equal(new[] { true, false, true, false }, states);
        }

        [Fact]
        public void ConditionsProgressOptionalScopesAndProxies()
        {
            // Compares 2 with 1 under every CompareType in declaration order; the expected pattern
            // follows that order.
            Assert.Equal(new[] { false, true, false, true, true, false },
                Array.ConvertAll((CompareType[])Enum.GetValues(typeof(CompareType)), c => ConditionUtil.Compare(2, 1, c)));
            Assert.Equal(0.25f, new Progress { Current = 1, Target = 4 }.GetProgress());
            // 1 of 4 gives 0.25, and with a target of 0 the progress counts as complete (1).
            Assert.Equal(1f, new Progress().GetProgress());
            Assert.Equal("Kill(1/4)", new Progress { Current = 1, Target = 4 }.AppendProgrss("Kill"));

            // Implicit conversion from a value gives an enabled Optional.
            Optional<int> optional = 3;
            Assert.True(optional.Enable);
            var log = new List<string>();
            using (new ActionScope(() => log.Add("begin"), () => log.Add("end")))
            {
                log.Add("body");
            }
            Assert.Equal(new[] { "begin", "body", "end" }, log);
            var value = 1;
            // The getter multiplies by ten, so setting 2 stores 2 and reading gives 20.
            IValueProxy<int> proxy = new CommonValueProxy<int>(() => value * 10, v => value = v);
            proxy.Value = 2;
            Assert.Equal(20, proxy.Value);
        }

        [Fact]
        public void SimpleConditionHandlerActsWhenItsConditionsHoldWhileEnabled()
        {
            var go = new GameObject("Handler");
            go.SetActive(false);
            var handler = go.AddComponent<SimpleConditionHandler>();
            Flag a = new Flag { Value = true }, b = new Flag();
            var group = new SimpleConditionHandler.ConditionGroup { Conditions = new SimpleConditionHandler.ICondition[] { a, b } };
            var done = 0;
            var part = new SimpleConditionHandler.CAPart
            {
                Condition = group,
                Action = new SimpleConditionHandler.ActionGroup { Actions = new SimpleConditionHandler.IAction[] { new Act(() => done++) } },
            };
            // The private parts field is set through reflection while the object is inactive, so
            // the handler sees it when it is enabled.
            typeof(SimpleConditionHandler).GetField("parts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, new[] { part });

            go.SetActive(true);
            // With AND, enabling checks the conditions once; b is false, so nothing runs until b
            // becomes true.
            Assert.Equal(0, done);
            b.Set(true);
            Assert.Equal(1, done);
            a.Set(false);
            Assert.Equal(1, done);
            // Switching to OR means b alone is enough, even though a is now false.
            group.IsOr = true;
            b.Set(true);
            Assert.Equal(2, done);

            go.SetActive(false);
            b.Set(true);
            // While the object is disabled, a change to b triggers nothing.
            Assert.Equal(2, done);
            go.SetActive(true);
            // Enabling again checks the conditions, and OR holds, so the action runs.
            Assert.Equal(3, done);
        }

        private class Progress : IConditionProgressInfo
        {
            public bool IsTrue { get; set; }

            public int Current { get; set; }

            public int Target { get; set; }
        }

        /// <summary>
        /// Init keeps the handler's notify callback and Dispose drops it, so Set only triggers a
        /// check while the handler holds the condition.
        /// </summary>
        private class Flag : SimpleConditionHandler.ICondition
        {
            public bool Value;
            private Action notify;

            public void Set(bool value)
            {
                Value = value;
                notify?.Invoke();
            }

            public void Init(Action notifyCompleted) => notify = notifyCompleted;

            public void Dispose() => notify = null;

            public bool Check() => Value;
        }

        private class Act : SimpleConditionHandler.IAction
        {
            private readonly Action action;

            public Act(Action action) => this.action = action;

            public void Do() => action();
        }
    }
}
