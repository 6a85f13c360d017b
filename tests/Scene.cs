using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SynoVio;
using SynoVio.Actor;
using SynoVio.Event;
using Xunit;

// The engine stand-in holds static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SynoVio.Tests
{
    /// <summary>
    /// The host's part for one test: a root with MainFrame and EntityMgr under it, torn down
    /// again on Dispose so the engine is left as it was found.
    /// </summary>
    sealed class Scene : IDisposable
    {
        public readonly GameObject Root = new GameObject();

        public Scene()
        {
            MainFrame.Instance.Initialize(Root.transform);
            EntityMgr.Instance.Initialize(Root.transform);
        }

        public Receiver NewEntity(int id)
        {
            GameObject obj = new GameObject();
            obj.transform.parent = Root.transform;
            Receiver entity = (Receiver)obj.AddComponent(typeof(Receiver));
            entity.ID = id;
            entity.EntityType = ENTITY_TYPE.ACTOR;
            entity.LoadActor(obj);
            return entity;
        }

        public Receiver Register(int id)
        {
            Receiver entity = NewEntity(id);
            EntityMgr.Instance.RegisterEntity(entity);
            return entity;
        }

        public void Dispose()
        {
            MainFrame.Instance.Terminate();
            EntityMgr.Instance.Terminate();
            UnityEngine.Object.Destroy(Root);
            EngineLoop.Step(0.01f);
        }

        // What the action writes to the console through Debug.Log.
        public static string Logged(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }

    class Receiver : SynoVio.Actor.Actor
    {
        public readonly List<Telegram> Got = new List<Telegram>();
        public bool Handles = true;

        public override bool HandleMessage(ref Telegram tel)
        {
            Got.Add(tel);
            return Handles;
        }
    }

    /// <summary>
    /// A temporary folder that Resources loads from until Dispose points it back.
    /// </summary>
    sealed class TempResources : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _before = Resources.Folder;

        public TempResources()
        {
            Resources.Folder = Folder;
        }

        public void Write(string path, string text)
        {
            string file = Path.Combine(Folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public void Dispose()
        {
            Resources.Folder = _before;
            Directory.Delete(Folder, true);
        }
    }
}
