/*
 * Value type carrying one message: sender and receiver IDs, a numeric message code, the time it is
 * due and an optional payload. Equality and the ordering operators treat dispatch times closer
 * than SmallestDelay as the same time, then compare sender, receiver and message code. EventMgr
 * stamps telegrams with Time.time plus any delay and queues delayed ones by DispatchTime.
 */
using System;
using UnityEngine;

namespace SynoVio.Event
{
        public struct Telegram : IEquatable<Telegram>
        {
                /// <summary>
                /// Tolerance in seconds below which two dispatch times count as equal: 1.00 and
                /// 1.03 match, 1.00 and 1.04 do not.
                /// </summary>
                public const float SmallestDelay = 0.033f;
               
                public int Sender;
                public int Receiver;
                public uint Msg;
                /// <summary>
                /// An absolute time in seconds, not a delay; EventMgr compares it with Time.time.
                /// </summary>
                public float DispatchTime;
                public object ExtraInfo;

                /// <summary>
                /// Holds the text last built by GetHashCode; null until then.
                /// </summary>
                private string unique;

                public Telegram(float time, int sender, int receiver, uint msg, object obj)
                {
                        DispatchTime = time;
                        Sender = sender;
                        Receiver = receiver;
                        Msg = msg;
                        ExtraInfo = obj;
                        unique = null;
                }

                /// <summary>
                /// Overwrites every field in place, which affects only this copy since Telegram is
                /// a struct; unique is reset as in the constructor.
                /// </summary>
                public void SetTelegramInfo(float time, int sender, int receiver, uint msg, object obj)
                {
                        DispatchTime = time;
                        Sender = sender;
                        Receiver = receiver;
                        Msg = msg;
                        ExtraInfo = obj;
                        unique = null;
                }

                /// <summary>
                /// Only a boxed Telegram can be equal; any other object, or null, gives false.
                /// </summary>
                public override bool Equals( object obj )
                {
                        if ( obj is Telegram )
                        {
                                return Equals( (Telegram)obj );
                        }

                        return false;
                }

                /// <summary>
                /// ExtraInfo is ignored here but is used by the ordering operators.
                /// </summary>
                public bool Equals( Telegram tel )
                {
                        return (Mathf.Abs( DispatchTime - tel.DispatchTime ) < SmallestDelay)
                                && (Sender == tel.Sender)
                                && (Receiver == tel.Receiver)
                                && (Msg == tel.Msg);
                }

                /// <summary>
                /// Rebuilds the hash text on each call from sender, receiver and message; the time is
                /// left out, since telegrams within SmallestDelay of each other are equal.
                /// </summary>
                public override int GetHashCode()
                {
                        // Sender 1, Receiver 23 and Msg 4 give the text "1234", which is kept in
                        // unique on this copy.
                        unique = string.Format( "{0}{1}{2}", Sender, Receiver, Msg );
                        return unique.GetHashCode();
                }

                /// <summary>
                /// Applies the same test as Equals(Telegram), written out field by field.
                /// </summary>
                public static bool operator == ( Telegram refT1, Telegram refT2 )
                {
                        return (Mathf.Abs( refT1.DispatchTime - refT2.DispatchTime ) < SmallestDelay)
                                && (refT1.Sender == refT2.Sender)
                                && (refT1.Receiver == refT2.Receiver)
                                && (refT1.Msg == refT2.Msg) ;
                }

                public static bool operator != ( Telegram refT1, Telegram refT2 )
                {
                        // Exact negation of ==, with the tolerance test flipped to >=, so a pair
                        // is always either == or !=.
                        return ( Mathf.Abs( refT1.DispatchTime - refT2.DispatchTime) >= SmallestDelay)
                               || (refT1.Sender != refT2.Sender)
                               || (refT1.Receiver != refT2.Receiver)
                               || (refT1.Msg != refT2.Msg);
                }

                /// <summary>
                /// Telegrams that compare == are never less. Times within SmallestDelay are ordered
                /// by Sender, then Receiver, then Msg; otherwise the earlier time is less. So a
                /// telegram at 1.00 from sender 5 is greater than one at 1.02 from sender 3,
                /// despite its earlier time.
                /// </summary>
                public static bool operator <( Telegram refT1, Telegram refT2)
                {
                        if ( refT1 == refT2)
                        {
                                return false;
                        }

                        if ( Mathf.Abs( refT1.DispatchTime - refT2.DispatchTime ) < SmallestDelay )
                        {
                                if ( refT1.Sender != refT2.Sender )
                                        return refT1.Sender < refT2.Sender;

                                if ( refT1.Receiver != refT2.Receiver )
                                        return refT1.Receiver < refT2.Receiver;

                                if ( refT1.Msg != refT2.Msg )
                                        return refT1.Msg < refT2.Msg;

                                if ( refT1.ExtraInfo != refT2.ExtraInfo )
                                        return refT1.ExtraInfo != null;
                        }
                        else
                        {
                                return refT1.DispatchTime < refT2.DispatchTime;
                        }

                        return false;
                }

                /// <summary>
                /// Mirrors &lt;: the same keys in the same order, with each comparison reversed.
                /// </summary>
                public static bool operator > ( Telegram refT1, Telegram refT2)
                {
                        if ( refT1 == refT2)
                        {
                                return false;
                        }

                        if ( Mathf.Abs(refT1.DispatchTime - refT2.DispatchTime ) < SmallestDelay)
                        {
                                if ( refT1.Sender != refT2.Sender )
                                        return refT1.Sender > refT2.Sender;

                                if ( refT1.Receiver != refT2.Receiver )
                                        return refT1.Receiver > refT2.Receiver;

                                if ( refT1.Msg != refT2.Msg )
                                        return refT1.Msg > refT2.Msg;

                                if ( refT1.ExtraInfo != refT2.ExtraInfo )
                                        return refT1.ExtraInfo != null;
                        }
                        else
                        {
                                return refT1.DispatchTime > refT2.DispatchTime;
                        }

                        return false;
                }               
        }
}
