/*
 * xUnit tests of Actor and MecanimActor, run on the stub engine. Each test creates a GameObject,
 * adds the actor component, and moves time with EngineLoop.Step, so that clip timing and
 * end-of-frame destruction both happen. Every test destroys what it made through DestroyNow,
 * because live objects are tracked statically and would otherwise keep receiving Update in later
 * tests' steps.
 */
using System;
using UnityEngine;
using SynoVio.Actor;
using Xunit;

namespace SynoVio.Tests
{
    public class ActorTests
    {
        /// <summary>
        /// Adds T to a fresh object without loading it; each test decides when LoadActor runs.
        /// </summary>
        private static T NewActor<T>(out GameObject obj) where T : SynoVio.Actor.Actor
        {
            obj = new GameObject();
            return (T)obj.AddComponent(typeof(T));
        }

        private static void DestroyNow(GameObject obj)
        {
            UnityEngine.Object.Destroy(obj);
            // Destroy takes effect only when a step ends, so the step here removes the object
            // before the next test runs.
            EngineLoop.Step(0.01f);
        }

        [Fact]
        public void ActorPlacesItsObjectAndUnloadsItAtFrameEnd()
        {
            SynoVio.Actor.Actor actor = NewActor<SynoVio.Actor.Actor>(out GameObject obj);
            // A null object fails to load and leaves the actor invalid.
            Assert.False(actor.LoadActor(null));
            Assert.False(actor.IsValid);
            Assert.True(actor.LoadActor(obj));
            Assert.True(actor.IsValid);

            GameObject parent = new GameObject();
            GameObject child = new GameObject();
            actor.AttachToParent(parent.transform);
            actor.AttachChild(child.transform);
            Assert.Same(parent.transform, obj.transform.parent);
            Assert.Same(obj.transform, child.transform.parent);
            Assert.Throws<ArgumentException>(() => actor.AttachToParent(null));
            Assert.Throws<ArgumentException>(() => actor.AttachChild(null));
            actor.DetachFromParent();
            Assert.Null(obj.transform.parent);

            Vector3 position = new Vector3(1, 2, 3);
            Vector3 scale = new Vector3(2, 2, 2);
            Quaternion rotation = new Quaternion(0, 0, 0, 1);
            actor.SetPosition(ref position);
            actor.SetScale(ref scale);
            actor.SetRotation(ref rotation);
            // The stub structs define no equality of their own, so these compare every field
            // exactly.
            Assert.Equal(position, actor.GetPosition());
            Assert.Equal(scale, actor.GetScale());
            Assert.Equal(rotation, actor.GetRotation());

            // From facing z, facing x is 90 degrees about y; bRotator turns 0.3 of that.
            Vector3 right = new Vector3(2, 0, 0);
            actor.SetHeadingDir(ref right, true);
            Assert.Equal(new Vector3(1, 0, 0), actor.GetHeadingDir());
            // A quaternion holds half the angle. Turning 0.3 × 90 = 27 degrees from the identity
            // set above gives y = sin 13.5° ≈ 0.233 and w = cos 13.5° ≈ 0.972, checked to 4
            // places.
            Assert.Equal(Math.Sin(13.5 * Math.PI / 180), actor.GetRotation().y, 4);
            Assert.Equal(Math.Cos(13.5 * Math.PI / 180), actor.GetRotation().w, 4);
            actor.SetHeadingDir(ref right, false);
            // A full turn to (1, 0, 0) gives r = (0, 0, -1), u = (0, 1, 0) and trace 1 in
            // LookRotation, so s = 2√2, y = 2 / s and w = s / 4, both √0.5.
            Assert.Equal(Math.Sqrt(0.5), actor.GetRotation().y, 4);
            Assert.Equal(Math.Sqrt(0.5), actor.GetRotation().w, 4);

            actor.UnLoad();
            // UnLoad only marks the object; it stays valid until the frame ends in the step below.
            Assert.True(actor.IsValid);
            EngineLoop.Step(0.01f);
            Assert.False(actor.IsValid);
            // The child attached to the actor's object is destroyed with it, and engine objects
            // compare equal to null once destroyed.
            Assert.True(child == null);
            DestroyNow(parent);
        }

        [Fact]
        public void ChangeTextureSetsEveryMaterialOfEverySkinnedMeshOrNone()
        {
            using (TempResources resources = new TempResources())
            {
                // The stub's Resources makes a Texture for any .png it finds without reading its
                // bytes, so empty content is enough.
                resources.Write("Textures/skin.png", "");
                SynoVio.Actor.Actor actor = NewActor<SynoVio.Actor.Actor>(out GameObject obj);
                GameObject body = new GameObject();
                GameObject hair = new GameObject();
                body.transform.parent = obj.transform;
                // hair sits two levels below the actor's object, so ChangeTexture must search the
                // whole hierarchy, not only direct children.
                hair.transform.parent = body.transform;
                Material[] materials = { new Material(), new Material(), new Material() };
                ((Renderer)body.AddComponent(typeof(SkinnedMeshRenderer))).materials = new[] { materials[0], materials[1] };
                ((Renderer)hair.AddComponent(typeof(SkinnedMeshRenderer))).materials = new[] { materials[2] };

                Assert.False(actor.ChangeTexture(null, "Textures/skin"));
                Assert.False(actor.ChangeTexture(obj, "Textures/missing"));
                // A missing texture returns false and leaves every material untouched.
                Assert.All(materials, m => Assert.Null(m.mainTexture));
                Assert.True(actor.ChangeTexture(obj, "Textures/skin"));
                Assert.All(materials, m => Assert.Equal("skin", m.mainTexture.name));
                DestroyNow(obj);
            }
        }

        [Fact]
        public void ChangeAnimationCrossfadesRefusesThePlayingClipAndSwitchesAtOnceWhenForced()
        {
            SynoVio.Actor.Actor actor = NewActor<SynoVio.Actor.Actor>(out GameObject obj);
            actor.LoadActor(obj);
            // No Animation exists at load time, so there is nothing to play.
            Assert.False(actor.ChangeAnimation("idle"));

            Animation animation = (Animation)obj.AddComponent(typeof(Animation));
            animation.AddClip(new AnimationClip { length = 1f }, "idle");
            animation.AddClip(new AnimationClip { length = 0.5f }, "walk");
            // Loading again is needed for the actor to pick up the Animation added after the first
            // load.
            actor.LoadActor(obj);
            Assert.True(actor.ChangeAnimation("idle"));
            Assert.False(actor.ChangeAnimation("idle"));
            Assert.False(actor.IsAnimationEnd("idle"));
            // Forcing switches at once: idle counts as ended although its 1 s has not passed.
            Assert.True(actor.ChangeAnimation("walk", true));
            Assert.True(actor.IsAnimationEnd("idle"));
            Assert.False(actor.IsAnimationEnd("walk"));

            // walk lasts 0.5 s, so 0.6 s of stepping carries it past its end.
            EngineLoop.Step(0.6f);
            Assert.True(actor.IsAnimationEnd("walk"));
            DestroyNow(obj);
        }

        [Fact]
        public void MecanimActorSwitchesStatesAndEndsAfterOneFullPlay()
        {
            MecanimActor actor = NewActor<MecanimActor>(out GameObject obj);
            Animator animator = (Animator)obj.AddComponent(typeof(Animator));
            animator.AddState("attack", new AnimationClip { length = 2f }, false);
            animator.AddState("run", new AnimationClip { length = 0.5f }, true);
            Assert.False(actor.ChangeAnimatorSate("attack", 2f, 0.1f, false));
            Assert.True(actor.LoadActor(obj));
            Assert.True(actor.IsValid);

            Assert.True(actor.ChangeAnimatorSate("attack", 2f, 0.1f, false));
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("attack"));
            Assert.Equal(2f, animator.speed);
            Assert.True(actor.ChangeAnimatorSate("attack", 3f, 0.1f, false));
            Assert.Equal(1f, animator.speed);

            // The stub computes normalizedTime as elapsed × speed / length. With speed back at 1,
            // 1.5 s of the 2 s attack gives 0.75, still playing; 2.1 s gives 1.05, ended.
            EngineLoop.Step(1.5f);
            Assert.False(actor.IsAnimationEnd("attack", 0));
            EngineLoop.Step(0.6f);
            Assert.True(actor.IsAnimationEnd("attack", 0));
            // A forced change to the playing state restarts it, so normalizedTime drops back to 0.
            Assert.True(actor.ChangeAnimatorSate("attack", 1f, 0.1f, true));
            Assert.False(actor.IsAnimationEnd("attack", 0));

            Assert.True(actor.ChangeAnimatorSate("run", 1f, 0.1f, true));
            // After 2 s, run's normalizedTime is 4, yet a looping state never counts as ended.
            EngineLoop.Step(2f);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("run"));
            Assert.False(actor.IsAnimationEnd("run", 0));
            DestroyNow(obj);
        }
    }
}
