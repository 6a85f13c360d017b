/*
 * Abstract state acting on an owner of type T: entered with an argument, executed, exited, and
 * offered telegrams.
 */
using UnityEngine;
using SynoVio.Event;

namespace SynoVio.Actor.FSM
{
        public abstract class State<T>
        {
                public abstract void Enter(T refEntity, object obj);
                public abstract void Execute(T refEntity);
                public abstract void Exit(T refEntity);
                public abstract bool OnMessage(T refEntity, ref Telegram tel);
        }
}
