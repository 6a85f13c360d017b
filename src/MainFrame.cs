/*
 * Top-level singleton that starts and stops the other managers under one scene root. Initialize
 * renames the given root's GameObject and initializes EventMgr beneath it, reporting success
 * through IsValid. Terminate shuts EventMgr down and then destroys MainFrame's own object.
 */
using UnityEngine;

using SynoVio.Misc;
using SynoVio.Event;


namespace SynoVio
{
        public sealed class MainFrame : DMonoSingleton<MainFrame>
        {
                private Transform _refMainRoot = null;
                private bool _bValid = false;

                /// <summary>
                /// Returns false and leaves IsValid false if the root is null or the event
                /// manager fails to start.
                /// </summary>
                public bool Initialize(Transform refParent)
                {
                        _refMainRoot = refParent;

                        if (_refMainRoot == null)
                        {
                                Debug.Log( "MainFrame Root is null" );
                                return false;
                        }

                        // The rename is applied to the passed root before EventMgr starts, so it
                        // happens even if that start fails.
                        _refMainRoot.gameObject.name = "MainFrameValid";

                        // event manager
                        if (!DMonoPersistSingleton<EventMgr>.Instance.Initialize( _refMainRoot ))
                        {
                                Debug.Log( "MainFrame Initialize() - EventMgr init fail!" );
                                return false;
                        }
                        
                        Debug.Log( "EventMgr init success" );
                        _bValid = true;

                        return true;
                }

                public void Terminate()
                {
                        // EventMgr goes first, clearing its pending telegrams and destroying its
                        // object, before this manager's object is destroyed.
                        DMonoPersistSingleton<EventMgr>.Instance.Terminate( );

                        ReleaseComponent( );

                        _bValid = false;
                }

                void Update()
                {
                }

                void FixedUpdate()
                {

                }

                void LateUpdate()
                {

                }

                /// <summary>
                /// True only between a successful Initialize and the next Terminate.
                /// </summary>
                public bool IsValid
                {
                        get { return _bValid; }
                }
        }
}
