using System;
using UnityEngine;
using SynoVio;
using SynoVio.Actor;
using SynoVio.Event;
using Xunit;

namespace SynoVio.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void MainFrameStartsEventMgrUnderRootAndTerminateStopsIt()
        {
            using (Scene scene = new Scene())
            {
                Assert.Equal("MainFrameValid", scene.Root.name);
                Assert.True(MainFrame.Instance.IsValid);
                EventMgr first = EventMgr.Instance;
                // Unity wakes a scene's component even when Instance has already found it.
                first.Awake();
                EngineLoop.Step(0.01f);
                // Comparing with == and != goes through Unity's object equality, which treats a
                // destroyed component as null.
                Assert.True(first != null);
                Assert.Same(scene.Root.transform, first.RootTransform.parent);
                Receiver receiver = scene.Register(1);
                // Queues a message due 0.05 s later, which terminating MainFrame must keep from
                // arriving.
                first.SendDelayedMsg(0.05f, 0, 1, 7, null);

                MainFrame.Instance.Terminate();
                Assert.False(MainFrame.Instance.IsValid);
                // Stepping 0.1 s passes the 0.05 s delay, so a manual dispatch would deliver the
                // message if it were still queued.
                EngineLoop.Step(0.1f);
                first.DispatchDelayedMessages();
                Assert.Empty(receiver.Got);
                // Terminate destroyed this EventMgr once the frame ran.
                Assert.True(first == null);

                bool started = true;
                // started begins true, so the false afterwards must come from Initialize refusing
                // the null root and logging "Root is null".
                Assert.Contains("Root is null", Scene.Logged(() => started = MainFrame.Instance.Initialize(null)));
                Assert.False(started);
                Assert.False(MainFrame.Instance.IsValid);

                Assert.True(MainFrame.Instance.Initialize(scene.Root.transform));
                Assert.True(MainFrame.Instance.IsValid);
                // Restarting builds a new EventMgr rather than reviving the destroyed one.
                Assert.True(EventMgr.Instance != null && EventMgr.Instance != first);
            }
        }

        [Fact]
        public void EntityMgrRegistersFindsRemovesAndRefuses()
        {
            using (Scene scene = new Scene())
            {
                Assert.Same(scene.Root.transform, EntityMgr.Instance.RootTransform.parent);
                Receiver first = scene.Register(1);
                Assert.Same(first, EntityMgr.Instance.GetEntityFromID(1));
                Assert.Null(EntityMgr.Instance.GetEntityFromID(2));

                // A second entity with ID 1 is refused, and removing it leaves the registered
                // first one in place.
                Receiver twin = scene.NewEntity(1);
                Assert.Throws<InvalidOperationException>(() => EntityMgr.Instance.RegisterEntity(twin));
                EntityMgr.Instance.RemoveEntity(twin);
                Assert.Same(first, EntityMgr.Instance.GetEntityFromID(1));
                EntityMgr.Instance.RemoveEntity(first);
                Assert.Null(EntityMgr.Instance.GetEntityFromID(1));

                // A null entity and an UNDEFINED entity type are both refused, each with its own
                // exception type.
                Assert.Throws<ArgumentException>(() => EntityMgr.Instance.RegisterEntity(null));
                Receiver undefined = scene.NewEntity(2);
                undefined.EntityType = ENTITY_TYPE.UNDEFINED;
                Assert.Throws<InvalidOperationException>(() => EntityMgr.Instance.RegisterEntity(undefined));

                scene.Register(3);
                // Reset drops every registered entity.
                EntityMgr.Instance.Reset();
                Assert.Null(EntityMgr.Instance.GetEntityFromID(3));

                EntityMgr old = EntityMgr.Instance;
                old.Terminate();
                EngineLoop.Step(0.01f);
                Assert.True(old == null);
            }
        }
    }
}
