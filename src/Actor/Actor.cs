/*
 * Wraps one scene GameObject as an entity, caching its Transform and any Animation and Animator on
 * it so callers and subclasses can move, parent, rotate and animate it. LoadActor must succeed
 * first, because the hierarchy, transform and heading methods use the cached Transform without
 * checking it. Legacy clips are driven through ChangeAnimation and IsAnimationEnd, while the
 * Animator is only cached here for subclasses. The update hooks, component checks and message
 * handling are empty defaults for subclasses to override.
 */
using UnityEngine;

namespace SynoVio.Actor
{
        public class Actor : BaseEntity
        {
                protected GameObject m_GameObject = null;
                protected Transform m_Transform = null;                
                protected Animation m_Animation = null;
			protected Animator m_Animator = null;

                /// <summary>
                /// Fraction of the remaining angle that SetHeadingDir turns on each easing call: a
                /// 90 degree gap shrinks by 27 degrees, leaving 63.
                /// </summary>
                protected float m_fRotationSpeed = 0.3f;

                /// <summary>
                /// Last direction given to SetHeadingDir, stored normalized even while the eased
                /// rotation has not reached it yet.
                /// </summary>
                protected Vector3 m_HeadingDir;

                protected string CurAnimName { get; set; }
                /// <summary>
                /// True once LoadActor has stored a GameObject; after UnLoad's object is destroyed,
                /// Unity's null comparison makes it false again.
                /// </summary>
                public virtual bool IsValid
                {
                        get { return m_GameObject != null; }
                }

                /// <summary>
                /// Stores the object and its Transform, then caches Animation and Animator, either
                /// of which may be absent and stays null; ChangeAnimation checks for that.
                /// </summary>
                public bool LoadActor(GameObject obj)
                {
                        if (obj == null)
                        {
                                Debug.LogError("Actor - LoadActor() GameObject is null");
                                return false;
                        }

                        m_GameObject = obj;
                        m_Transform = m_GameObject.GetComponent<Transform>();

                        if (m_Transform == null)
                        {
                                Debug.LogError("Actor - LoadActor() GameObject Transform is null");
                                return false;
                        }

                        m_Animation = m_GameObject.GetComponent<Animation>();
                        m_Animator = m_GameObject.GetComponent<Animator>();

			return true;
                }

                /// <summary>
                /// Loads a Texture from Resources at path and sets it as the main texture of every
                /// material on every SkinnedMeshRenderer in obj and its children. It works on the
                /// passed object, not on the loaded actor. On a null obj or a failed load it
                /// returns false before any material changes.
                /// </summary>
                public bool ChangeTexture(GameObject obj, string path)
                {
                        if (obj == null)
                        {
                                Debug.LogError("ChangeTexture() - GameObject is null");
                                return false;
                        }

                        SkinnedMeshRenderer[] skinnedMesh = obj.GetComponentsInChildren<SkinnedMeshRenderer>();

                        if (skinnedMesh == null)
                        {
                                Debug.LogError("ChangeTexture() - SkinnecMeshrenderer is null");
                                return false;
                        }

                        Texture texture = Resources.Load(path, typeof(Texture)) as Texture;

                        if (texture == null)
                        {
                                Debug.LogError("ChangeTexture() - texture load fail");
                                return false;
                        }

                        for (int i = 0; i < skinnedMesh.Length; ++i)
                        {
                                // Each element is a Material reference, so setting mainTexture on
                                // it changes the renderer's material without writing the array
                                // back.
                                Material[] materials = skinnedMesh[i].renderer.materials;

                                for(int j = 0; j < materials.Length; ++j)
                                {
                                        materials[j].mainTexture = texture;                                        
                                }
                        }

                        return true;
                }

                /// <summary>
                /// Destroys the actor's GameObject; the cached fields are left as they are.
                /// </summary>
                public void UnLoad()
                {
                        if (m_GameObject != null)
                                Destroy(m_GameObject);
                }

                public override void OnUpdate()
                {

                }

                public virtual void OnFixedUpdate()
                {

                }

                public virtual void OnLateUpdate()
                {

                }

                protected virtual bool ConfirmComponents(bool bMeca = false)
                {
                        return true;
                }

                protected virtual void DestroyConfirmComponents()
                {
                        
                }

                // hierachy
                public void AttachToParent(Transform refParent)
                {
                        // A null parent throws ArgumentException; DetachFromParent is the way to
                        // clear the parent.
                        if (refParent == null)
                                throw new System.ArgumentException( );

                        m_Transform.parent = refParent;
                }

                public void AttachChild(Transform refChild)
                {
                        // A null child throws; otherwise the child moves under this actor's
                        // Transform.
                        if (refChild == null)
                                throw new System.ArgumentException( );

                        refChild.parent = m_Transform;
                }

                public void DetachFromParent()
                {
                        // A null parent puts the actor at the scene root.
                        m_Transform.parent = null;
                }

                // position, rotation, scale
                public virtual void SetPosition(ref Vector3 pos) { m_Transform.position = pos; }
                /// <summary>
                /// Position and rotation are world values, while scale is local to the parent.
                /// </summary>
                public virtual Vector3 GetPosition() { return m_Transform.position; }

                public virtual void SetRotation(ref Quaternion rot) { m_Transform.rotation = rot; }
                public virtual Quaternion GetRotation() { return m_Transform.rotation; }

                public virtual void SetScale(ref Vector3 scale) { m_Transform.localScale = scale; }
                public virtual Vector3 GetScale() { return m_Transform.localScale; }

                // heading direction
                public void SetHeadingDir(ref Vector3 dir, bool bRotator)
                {
                        // Normalizing first makes the length of dir irrelevant; with bRotator the
                        // actor eases toward it, otherwise it faces it at once with world up as
                        // its up axis.
                        m_HeadingDir = dir;
                        m_HeadingDir.Normalize();

                        Quaternion rot = new Quaternion();

                        // Slerp covers m_fRotationSpeed of the way from the current rotation on
                        // each call, so repeated calls close in: a 90 degree gap becomes 63, then
                        // about 44.
                        if ( bRotator )
                                rot = Quaternion.Slerp( m_Transform.rotation, Quaternion.LookRotation( m_HeadingDir ), m_fRotationSpeed );
                        else
                                rot.SetLookRotation( m_HeadingDir, Vector3.up );

                        // Goes through the virtual SetRotation, so a subclass override also
                        // applies to heading changes.
                        SetRotation(ref rot);
                }

                public Vector3 GetHeadingDir() { return m_HeadingDir; }

                // animation play
                public virtual bool ChangeAnimation(string name, bool bForce = false, float fadeLength = 0.2f)
                {
                        // Fails when no GameObject is loaded or the object has no Animation
                        // component.
                        if (!IsValid || m_Animation == null)
                                return false;

                        // Forcing crossfades even if the clip is already playing. Otherwise a clip
                        // already playing is left alone and false is returned, so false does not
                        // always mean an error.
                        if ( bForce )
                        {
                                m_Animation.CrossFade(name, fadeLength);
                        }
                        else
                        {
                                if ( !m_Animation.IsPlaying( name ) )
                                {
                                        m_Animation.CrossFade(name, fadeLength );
                                }
                                else
                                {
                                        return false;
                                }
                        }

                        return true;
                }

                /// <summary>
                /// True whenever the named clip is not playing, which includes a clip that was
                /// never started; false when there is no Animation component.
                /// </summary>
                public virtual bool IsAnimationEnd( string name )
                {
                        if ( m_Animation == null )
                                return false;

                        if ( !m_Animation.IsPlaying( name ) )
                        {
                                return true;
                        }

                        return false;
                }

                /// <summary>
                /// Handles no telegram by default, so EventMgr logs each message sent to a plain
                /// Actor as not handled.
                /// </summary>
                public override bool HandleMessage(ref Event.Telegram tel)
                {
                        return false;
                }

                public GameObject Root
                {
                        get { return m_GameObject; }
                }

                public Transform RootTransform
                {
                        get { return m_Transform; }
                }
        }
}
