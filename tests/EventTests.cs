/*
 * xUnit tests of EventMgr delivery, using a Scene helper that registers Receiver entities by ID
 * and captures logs. They cover immediate sends, delayed sends released by EngineLoop.Step in
 * due-time order, callbacks that run ahead of the receiver, and Telegram equality and ordering.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SynoVio.Actor;
using SynoVio.Event;
using SynoVio.Misc;
using Xunit;

namespace SynoVio.Tests
{
    public class EventTests
    {
        [Fact]
        public void SendMsgDeliversStampedTelegramOrLogsWhyNot()
        {
            using (Scene scene = new Scene())
            {
                Receiver receiver = scene.Register(1);
                // Time is moved off 0 so the stamp check below proves that DispatchTime is
                // Time.time at the moment of sending.
                EngineLoop.Step(0.25f);
                object extra = new object();
                EventMgr.Instance.SendMsg(5, 1, 42, extra);
                Telegram tel = Assert.Single(receiver.Got);
                Assert.Equal(Time.time, tel.DispatchTime);
                Assert.Equal(5, tel.Sender);
                Assert.Equal(1, tel.Receiver);
                Assert.Equal(42u, tel.Msg);
                Assert.Same(extra, tel.ExtraInfo);

                Assert.Contains("Don't find", Scene.Logged(() => EventMgr.Instance.SendMsg(5, 99, 42, extra)));
                receiver.Handles = false;
                // A receiver that returns false still gets the telegram, so its count reaches 2
                // while the failure is logged.
                Assert.Contains("not handled", Scene.Logged(() => EventMgr.Instance.SendMsg(5, 1, 43, extra)));
                Assert.Equal(2, receiver.Got.Count);
            }
        }

        [Fact]
        public void DelayedMessagesArriveEarliestFirstOnceTheirTimeHasPassed()
        {
            using (Scene scene = new Scene())
            {
                Receiver receiver = scene.Register(1);
                Receiver removed = scene.Register(2);
                EventMgr events = EventMgr.Instance;
                // A zero delay delivers at once, with no step needed.
                events.SendDelayedMsg(0.0f, 0, 1, 1, null);
                Assert.Single(receiver.Got);

                // Two pairs share due times; the expected 1, 2, 3, 4 means earliest first, with
                // sending order kept among equal times.
                events.SendDelayedMsg(0.5f, 0, 1, 3, null);
                events.SendDelayedMsg(0.2f, 0, 1, 2, null);
                events.SendDelayedMsg(0.5f, 0, 1, 4, null);
                events.SendDelayedMsg(0.2f, 0, 2, 9, null);
                // Message 9 was queued before entity 2 was removed, and it is dropped rather than
                // delivered when it falls due.
                EntityMgr.Instance.RemoveEntity(removed);
                // 0.15 s is short of the first due time, 0.2 s; after the next step, 0.55 s have
                // passed and all four are due.
                EngineLoop.Step(0.15f);
                Assert.Single(receiver.Got);
                EngineLoop.Step(0.4f);
                Assert.Equal(new uint[] { 1, 2, 3, 4 }, receiver.Got.Select(t => t.Msg));
                Assert.Empty(removed.Got);

                events.SendDelayedMsg(0.1f, 0, 1, 5, null);
                // Clearing drops message 5 before it falls due, so the count stays at 4.
                events.ClearDelayedMessage();
                EngineLoop.Step(0.2f);
                Assert.Equal(4, receiver.Got.Count);
            }
        }

        [Fact]
        public void CallbacksSeeEachMessageBeforeTheReceiverUntilRemoved()
        {
            using (Scene scene = new Scene())
            {
                Receiver receiver = scene.Register(1);
                List<string> seen = new List<string>();
                // This records the receiver's count at call time; "after 0" shows that callbacks
                // run before the receiver handles the message.
                EventCallback first = (BaseEntity r, ref Telegram m) => seen.Add("first " + m.Msg + " after " + receiver.Got.Count);
                EventCallback second = (BaseEntity r, ref Telegram m) => seen.Add("second " + m.Msg + " to " + r.ID);
                EventMgr.Instance.AddEventCallback(first);
                EventMgr.Instance.AddEventCallback(second);
                EventMgr.Instance.SendMsg(0, 1, 1, null);

                EventMgr.Instance.RemoveEventCallback(first);
                EventMgr.Instance.SendDelayedMsg(0.1f, 0, 1, 2, null);
                EngineLoop.Step(0.2f);
                Assert.Equal(new[] { "first 1 after 0", "second 1 to 1", "second 2 to 1" }, seen);
            }
        }

        [Fact]
        public void TelegramsEqualWithinSmallestDelayAndOrderByTimeThenIds()
        {
            Telegram a = new Telegram(1.0f, 1, 2, 3, null);
            // Times less than SmallestDelay apart count as equal, and a different ExtraInfo does
            // not break equality.
            Telegram near = new Telegram(1.0f + Telegram.SmallestDelay / 2, 1, 2, 3, "extra");
            Assert.True(a == near);
            Assert.False(a != near);
            Assert.True(a.Equals((object)near));
            Assert.False(a < near || a > near);
            Assert.False(a.Equals("not a telegram"));
            // Telegrams that compare equal must also share a hash code.
            Assert.Equal(a.GetHashCode(), near.GetHashCode());

            // Two SmallestDelay apart, time alone decides the order, even though this telegram's
            // IDs are all smaller.
            Telegram later = new Telegram(1.0f + 2 * Telegram.SmallestDelay, 0, 0, 0, null);
            Assert.True(a != later);
            Assert.False(a.Equals(later));
            Assert.True(a < later && later > a);

            Telegram otherMsg = new Telegram(1.0f, 1, 2, 4, null);
            Assert.True(a != otherMsg && a < otherMsg && otherMsg > a);
            // These hold only if the 0.01 s gaps fall within SmallestDelay. The times then tie and
            // the IDs decide: sender 2 follows sender 1, and with the senders equal, receiver 1
            // comes before receiver 2.
            Assert.True(new Telegram(0.99f, 2, 0, 0, null) > a);
            Assert.True(new Telegram(1.01f, 1, 1, 9, null) < a);
            // MsgComparer orders due times ascending, the earliest first.
            Assert.True(new MsgComparer().Compare(0.2f, 0.5f) < 0);
        }
    }
}
