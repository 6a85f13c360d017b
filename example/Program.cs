/*
 * Plays a host scene against the framework. It sets up MainFrame, builds an Actor over a legacy
 * Animation and a skinned mesh and a MecanimActor over an Animator, then prints what placing,
 * retexturing and animating them returns. It sends one immediate and one delayed message and steps
 * EngineLoop until the callback has counted both. Last, it loads an ItemTable from Resources,
 * reloads it, reads it again from a bundle on the hero's coroutines, then unloads it and
 * terminates MainFrame.
 */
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
        /// <summary>
        /// Messages seen by PrintMessage; Main keeps stepping the engine until this reaches 2.
        /// </summary>
        private static int _seen = 0;

        public static void Main()
        {
                Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

                GameObject root = new GameObject();
                Console.WriteLine("MainFrame initialized: " + MainFrame.Instance.Initialize(root.transform));

                // Entity 1: an actor with a legacy Animation and a skinned mesh under it.
                Actor hero = (Actor)new GameObject().AddComponent(typeof(Actor));
                // The Animation is added before LoadActor runs: the actor tests show that an actor
                // loaded before its Animation existed refuses ChangeAnimation until it is loaded
                // again.
                Animation animation = (Animation)hero.gameObject.AddComponent(typeof(Animation));
                animation.AddClip(new AnimationClip { length = 0.3f }, "wave");
                GameObject body = new GameObject();
                Renderer skin = (Renderer)body.AddComponent(typeof(SkinnedMeshRenderer));
                skin.materials = new[] { new Material() };
                hero.ID = 1;
                hero.EntityType = ENTITY_TYPE.ACTOR;
                hero.LoadActor(hero.gameObject);
                hero.AttachToParent(root.transform);
                // Putting body under the hero is what lets ChangeTexture on the hero's object
                // reach the SkinnedMeshRenderer on body.
                hero.AttachChild(body.transform);
                EntityMgr.Instance.RegisterEntity(hero);

                Vector3 position = new Vector3(1, 0, 2);
                Vector3 east = new Vector3(3, 0, 0);
                hero.SetPosition(ref position);
                // false turns the actor fully to the heading, and GetHeadingDir gives the heading
                // back normalized, as the tests show for (2, 0, 0).
                hero.SetHeadingDir(ref east, false);
                Console.WriteLine("Hero at " + Show(hero.GetPosition()) + ", heading " + Show(hero.GetHeadingDir()));
                // Concatenation runs ChangeTexture before the material is read. The name shown is
                // the image file's name without extension, and reading it needs an image at
                // Textures/hero under Resources.
                Console.WriteLine("Texture changed: " + hero.ChangeTexture(hero.gameObject, "Textures/hero") + ", material shows " + skin.materials[0].mainTexture.name);
                Console.WriteLine("Wave started: " + hero.ChangeAnimation("wave"));

                MecanimActor runner = (MecanimActor)new GameObject().AddComponent(typeof(MecanimActor));
                Animator animator = (Animator)runner.gameObject.AddComponent(typeof(Animator));
                animator.AddState("jump", new AnimationClip { length = 0.4f }, false);
                runner.LoadActor(runner.gameObject);
                // As with the Animation, the Animator is added before LoadActor; before that,
                // ChangeAnimatorSate returns false.
                Console.WriteLine("Jump started: " + runner.ChangeAnimatorSate("jump", 1f, 0.1f, false));

                EventMgr.Instance.AddEventCallback(PrintMessage);
                EventMgr.Instance.SendMsg(0, 1, 100, "now");
                // Due 0.5 s from now. The first message already reached PrintMessage during
                // SendMsg, so the loop below steps only for this one.
                EventMgr.Instance.SendDelayedMsg(0.5f, 0, 1, 200, "later");
                while (_seen < 2)
                        EngineLoop.Step(0.1f);
                // Both clips, 0.3 s and 0.4 s long, were started before the loop above stepped at
                // least 0.5 s.
                Console.WriteLine("Wave ended: " + hero.IsAnimationEnd("wave") + ", jump ended: " + runner.IsAnimationEnd("jump", 0));

                // Tables: from Resources, then a newer copy from a bundle, on the hero's coroutines.
                ItemTable items = new ItemTable();
                // ItemTable names its source as item through SourceFileName, and each row is
                // stored under its getidx value.
                Console.WriteLine("Table loaded: " + ContainerBase<ItemRow>.LoadContainer(items));
                PrintRows(items);
                Console.WriteLine("Table reloaded: " + items.ReLoad("item"));
                object sword;
                // sword keeps the row object for index 1 from before the bundle reload. Its Price,
                // printed below, shows whether ReLoadAsync refills the existing rows or replaces
                // them.
                items.Get(1, out sword);

                AssetBundle bundle = AssetBundle.CreateFromFile(Path.Combine(AppContext.BaseDirectory, "Bundle"));
                ItemTable bundled = new ItemTable();
                // Each StartCoroutine runs its routine up to its first yield at once; the single
                // Step below resumes each routine still waiting, once.
                hero.StartCoroutine(ContainerBase<ItemRow>.LoadContainerAsync(hero, bundle, bundled));
                hero.StartCoroutine(items.ReLoadAsync(hero, bundle, "item"));
                EngineLoop.Step(0.1f);
                Console.WriteLine("Loaded from the bundle:");
                PrintRows(bundled);
                Console.WriteLine("Reloaded from the bundle, record 1 held before now costs " + ((ItemRow)sword).Price + ":");
                PrintRows(items);
                items.Unload();
                Console.WriteLine("After Unload: " + items.Count() + " rows, " + items.GetLoadFiles().Count + " files");

                MainFrame.Instance.Terminate();
                Console.WriteLine("MainFrame valid after Terminate: " + MainFrame.Instance.IsValid);
        }

        private static string Show(Vector3 v)
        {
                return "(" + v.x + ", " + v.y + ", " + v.z + ")";
        }

        private static void PrintRows(ItemTable table)
        {
                foreach (CargoBase.LoadFile file in table.GetLoadFiles())
                        Console.WriteLine("  file " + file._fileName + ", updated " + file._lastUpdate);
                var rows = table.GetEnumrator();
                while (rows.MoveNext())
                {
                        ItemRow row = (ItemRow)rows.Current.Value;
                        Console.WriteLine("  row " + row.Index + ": " + row.Name + ", " + row.Price);
                }
        }

        private static void PrintMessage(BaseEntity refReceiver, ref Telegram msg)
        {
                ++_seen;
                Console.WriteLine("At " + Time.time.ToString("0.0") + "s entity " + refReceiver.ID + " gets message " + msg.Msg + " (" + msg.ExtraInfo + ") from " + msg.Sender);
        }
}

/// <summary>
/// One item record: DoField fills the fields from the row's index, name and price columns, and
/// getidx returns Index, the key passed to Get above.
/// </summary>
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
