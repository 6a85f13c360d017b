/*
 * Keeps a registry of entities keyed by their ID, so other managers such as EventMgr can find a
 * receiver from an integer. The dictionary is created in Awake, so the component must have woken
 * before any register or lookup; Initialize only parents the manager's object under the given
 * Transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using SynoVio.Misc;
using SynoVio.Interface;

namespace SynoVio.Actor
{
        public sealed class EntityMgr : DMonoSingleton<EntityMgr>, ICommonMgr
        {
                private Dictionary<int, BaseEntity> m_EntityDic;

                private EntityMgr(){}

                public bool Initialize( Transform refParent )
                {
                        if ( !ValidateComponent( refParent ) )
                                return false;

                        return true;
                }

                public void Terminate()
                {
                        ReleaseComponent( );
                }

                void Awake()
                {
                        m_EntityDic = new Dictionary<int, BaseEntity>();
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
                /// Throws for null, for an UNDEFINED type and for an ID already present, so each ID
                /// maps to exactly one entity.
                /// </summary>
                public void RegisterEntity( BaseEntity newEntity )
                {
                        if ( newEntity == null )
                        {
                                throw new System.ArgumentException();
                        }

                        if ( newEntity.EntityType == ENTITY_TYPE.UNDEFINED )
                        {
                                throw new System.InvalidOperationException( "Entity Type is UNDEFINED" );
                        }

                        if ( m_EntityDic.ContainsKey( newEntity.ID ) )
                        {
                                throw new System.InvalidOperationException( "Entity instance already created" );
                        }

                        m_EntityDic.Add( newEntity.ID, newEntity );
                }

                /// <summary>
                /// Returns null for an unknown ID; EventMgr treats that as a missing receiver.
                /// </summary>
                public BaseEntity GetEntityFromID( int id )
                {
                        if ( m_EntityDic.ContainsKey( id ) )
                                return m_EntityDic[ id ];

                        return null;
                }

                public void RemoveEntity( BaseEntity entity )
                {
                        if ( entity == null )
                        {
                                throw new System.ArgumentException();
                        }

                        // Removes only if this very object is registered; ContainsValue scans
                        // every entry, then the entry is removed by the entity's ID.
                        if ( m_EntityDic.ContainsValue( entity ) )
                                m_EntityDic.Remove( entity.ID );
                }

                /// <summary>
                /// Forgets every entity without unloading or destroying any of them.
                /// </summary>
                public void Reset()
                {
                        m_EntityDic.Clear();
                }
        }
}
