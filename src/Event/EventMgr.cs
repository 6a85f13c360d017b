/*
 * Delivers telegrams to entities registered with EntityMgr, either at once or after a delay.
 * Immediate sends, and delays of zero or less, go straight to Discharge, which runs any registered
 * callbacks and then the receiver's HandleMessage. Delayed telegrams are queued by dispatch time,
 * and Update flushes the due ones every frame. The manager lives on a persistent singleton object,
 * and Terminate drops all pending telegrams before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;

using SynoVio.Misc;
using SynoVio.Actor;
using SynoVio.Interface;

namespace SynoVio.Event
{
        public sealed class EventMgr : DMonoPersistSingleton<EventMgr>, ICommonMgr
        {
                private const float SEND_MSG_IMMEDIATELY = 0.0f;
                private const int NO_ADDITIONAL_INFO = 0;
                private const int SENDER_ID_IRRELEVANT = -1;
                
                /// <summary>
                /// Keys are absolute dispatch times in seconds, compared by MsgComparer.
                /// </summary>
                private PriorityQueue<float, Telegram> m_PriorityQueue = new PriorityQueue<float, Telegram>(new MsgComparer());
                
                /// <summary>
                /// Multicast delegate that sees every delivered telegram before its receiver does;
                /// null until a callback is added.
                /// </summary>
                private EventCallback _CallbackFuncs = null;

                private EventMgr(){}
               
                /// <summary>
                /// Callbacks run even when the receiver then declines the message; an unhandled
                /// message is only logged.
                /// </summary>
                private void Discharge(BaseEntity refReceiver, ref Telegram msg)
                {
                        // Event Callback 함수
                        if (_CallbackFuncs != null)
                        {
                                _CallbackFuncs(refReceiver, ref msg);
                        }
                        
                        // 해당 Entity에게 Event 메세지 전달
                        if (!refReceiver.HandleMessage(ref msg))
                        {
                                Debug.Log("Msg (" + msg.Msg.ToString() + ") not handled");
                        }
                }

                public bool Initialize(Transform refParent)
                {
                        if (!ValidateComponent(refParent))
                                return false;

                        return true;
                }

                public void Terminate()
                {
                        m_PriorityQueue.Clear();

                        ReleaseComponent();
                }

                void Update()
                {
                        DispatchDelayedMessages();
                }

                /// <summary>
                /// Adding the same callback twice makes it run twice per telegram; removing takes
                /// out one copy.
                /// </summary>
                public void AddEventCallback(EventCallback callback)
                {
                        _CallbackFuncs += callback;
                }

                public void RemoveEventCallback(EventCallback callback)
                {
                        _CallbackFuncs -= callback;
                }
                
                // 메시지 전송
                public void SendMsg(int sender, int receiver, uint msg, object obj)
                {
                        // An unknown receiver ID is logged and the message dropped, so an entity
                        // must be registered before anything is sent to it.
                        BaseEntity refReceiverEntity = DMonoSingleton<EntityMgr>.Instance.GetEntityFromID(receiver);
                        
                        if (refReceiverEntity == null)
                        {
                                Debug.Log("EventMgr - SendMessage() receiver ID : " + receiver.ToString() + "Don't find!!");
                                
                                return;
                        }
                        
                        // Stamped with the current time, since it is delivered within this call.
                        Telegram newTelegram = new Telegram(Time.time, sender, receiver, msg, obj);
                        
                        Discharge(refReceiverEntity, ref newTelegram);
                }
                
                // 딜레이된 메시지 전송
                public void SendDelayedMsg(float fDelay, int sender, int receiver, uint msg, object obj)
                {
                        // The receiver is checked at send time and again at dispatch time; one
                        // removed in between is dropped silently.
                        BaseEntity refReceiverEntity = DMonoSingleton<EntityMgr>.Instance.GetEntityFromID(receiver);
                        
                        if (refReceiverEntity == null)
                        {
                                Debug.Log("EventMgr - SendMessage() receiver ID : " + receiver.ToString() + "Don't find!!");
                                
                                return;
                        }
                        
                        // 딜레이 시간보다 작으면 바로 메세지 처리
                        if (fDelay <= SEND_MSG_IMMEDIATELY)
                        {
                                Telegram newTelegram = new Telegram(Time.time, sender, receiver, msg, obj);
                                
                                Discharge(refReceiverEntity, ref newTelegram);
                        }
                        // 딜레이 시간이 있으면 큐 삽입
                        else
                        {
                                // The due time is absolute: sent at Time.time 2.0 with fDelay 0.5,
                                // the telegram is stored under 2.5.
                                Telegram newTelegram = new Telegram(Time.time + fDelay, sender, receiver, msg, obj);
                                        
                                m_PriorityQueue.Enqueue(newTelegram.DispatchTime, newTelegram);
                        }
                }
                
                public void ClearDelayedMessage()
                {
                        m_PriorityQueue.Clear();
                }

                // 딜레이 시간이 된 메시지 Peek & Dequeue
                public void DispatchDelayedMessages()
                {
                        if (m_PriorityQueue.Count <= 0)
                                return;

                        float curTime = Time.time;

                        KeyValuePair<float, Telegram> kv = m_PriorityQueue.Peek();

                        // Delivers telegrams while the peeked one is due. The strict less-than
                        // makes one due exactly at this frame's time wait for a later frame, and a
                        // telegram with a non-positive time stops the loop. In the 2.5 example,
                        // the first frame whose Time.time exceeds 2.5 delivers it.
                        while (!m_PriorityQueue.IsEmpty && (kv.Value.DispatchTime < curTime) && (kv.Value.DispatchTime > 0.0f))
                        {
                                // The receiver is looked up again here, and a telegram whose
                                // receiver has gone is still dequeued, so it is not retried.
                                BaseEntity refReceiverEntity = DMonoSingleton<EntityMgr>.Instance.GetEntityFromID(kv.Value.Receiver);
                                Telegram newTelegram = m_PriorityQueue.DequeueValue();
                                        
                                if (refReceiverEntity != null)
                                        Discharge(refReceiverEntity, ref newTelegram);
                                        
                                // Peeks only while items remain; once the queue is empty the
                                // IsEmpty test ends the loop.
                                if ( !m_PriorityQueue.IsEmpty )
                                        kv = m_PriorityQueue.Peek();
                        }
                }
        }
}
