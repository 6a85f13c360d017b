using UnityEngine;
using SynoVio.Event;

namespace SynoVio.Actor
{
        public enum ENTITY_TYPE
        {
                UNDEFINED,
                ACTOR
        }

        /// <summary>
        /// Base of the entities that EntityMgr registers by ID and EventMgr delivers messages to.
        /// </summary>
        public abstract class BaseEntity : MonoBehaviour
        {
                public int ID { get; set; }
                public ENTITY_TYPE EntityType { get; set; }

                public abstract void OnUpdate();
                public abstract bool HandleMessage(ref Telegram tel);
        }
}
