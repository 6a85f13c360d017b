/*
 * Delegate EventMgr calls with a message's receiving entity and telegram.
 */
using SynoVio.Actor;

namespace SynoVio.Event
{
        public delegate void EventCallback(BaseEntity refReceiver, ref Telegram msg);
}
