using System;
using System.IO;
using UnityEngine;
using SynoVio;
using SynoVio.Actor;
using SynoVio.Event;
using SynoVio.Interface;
using SynoVio.Table;

// Plays the host's part: what a scene and one game script do with the framework.
public static class Program
{
        private static int _seen = 0;

        public static void Main()
        {
                Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

                GameObject root = new GameObject();
                Console.WriteLine("MainFrame initialized: " + MainFrame.Instance.Initialize(root.transform));

                Actor hero = (Actor)new GameObject().AddComponent(typeof(Actor));
                hero.ID = 1;
                hero.EntityType = ENTITY_TYPE.ACTOR;
                hero.LoadActor(hero.gameObject);
                EntityMgr.Instance.RegisterEntity(hero);

                EventMgr.Instance.AddEventCallback(PrintMessage);
                EventMgr.Instance.SendMsg(0, 1, 100, "now");
                EventMgr.Instance.SendDelayedMsg(0.5f, 0, 1, 200, "later");
                while (_seen < 2)
                        EngineLoop.Step(0.1f);

                ItemTable items = new ItemTable();
                Console.WriteLine("Table loaded: " + ContainerBase<ItemRow>.LoadContainer(items));
                var rows = items.GetEnumrator();
                while (rows.MoveNext())
                {
                        ItemRow row = (ItemRow)rows.Current.Value;
                        Console.WriteLine("Row " + row.Index + ": " + row.Name + ", " + row.Price);
                }

                MainFrame.Instance.Terminate();
                Console.WriteLine("MainFrame valid after Terminate: " + MainFrame.Instance.IsValisynoVio);
        }

        private static void PrintMessage(BaseEntity refReceiver, ref Telegram msg)
        {
                ++_seen;
                Console.WriteLine("At " + Time.time.ToString("0.0") + "s entity " + refReceiver.ID + " gets message " + msg.Msg + " (" + msg.ExtraInfo + ") from " + msg.Sender);
        }
}

public class ItemRow : IContainer<DDataRow>
{
        public int Index;
        public string Name;
        public float Price;

        public void DoField(DDataRow row)
        {
                row.GetData(out Index, "index");
                row.GetStringData(out Name, 32, "name");
                row.GetData(out Price, "price");
        }

        public int getidx()
        {
                return Index;
        }
}

public class ItemTable : ContainerBase<ItemRow>
{
        public override string SourceFileName
        {
                get { return "item"; }
        }
}
