/*
 * Extends Actor for Animator-driven objects: it counts as valid only with an Animator, switches
 * states by crossfading, and tells when a non-looping state has played through.
 */
using UnityEngine;

namespace SynoVio.Actor
{
        public class MecanimActor : Actor
        {
                public override bool IsValid
                {
			get { return m_GameObject != null && m_Animator != null; }
                }

                /// <summary>
                /// Forcing crossfades without changing speed. Otherwise a new layer-0 state gets
                /// fSpeed and a crossfade, while asking for the state already playing resets speed
                /// to 1.0, so fSpeed applies only on a switch. Returns true whenever IsValid holds.
                /// </summary>
                public virtual bool ChangeAnimatorSate(string stateName, float fSpeed, float fBlendTime, bool bForce)
                {
                        if (!IsValid)
                                return false;

                        if ( bForce )
                        {
                                m_Animator.CrossFade(stateName, fBlendTime);
                        }
                        else
                        {
                                if ( !m_Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( stateName ) )
                                {
                                        m_Animator.speed = fSpeed;
                                        m_Animator.CrossFade(stateName, fBlendTime);
                                }
                                else
                                {
                                        m_Animator.speed = 1.0f;
                                }
                        }

                        return true;
                }

                /// <summary>
                /// Reads the Animator without a check, so call it only when IsValid holds. A
                /// looping state never counts as ended; a non-looping one has ended once it is the
                /// named state and normalizedTime reaches 1.0, e.g. 1.2.
                /// </summary>
                public bool IsAnimationEnd(string name, ushort animLayer)
                {
                        AnimatorStateInfo animState = m_Animator.GetCurrentAnimatorStateInfo(animLayer);
                        AnimationInfo [] animInfos = m_Animator.GetCurrentAnimationClipState(animLayer);

                        AnimationClip animClip = null;

                        for ( int i = 0 ; i < animInfos.Length; ++i )
                        {
                                animClip = animInfos[i].clip;
                        }

                        if ( animState.loop )
                                return false;

                        if (animState.IsName( name ) )
                        {
                                // normalizedTime counts plays of the clip, so 1.0 means one full play.
                                if ( animState.normalizedTime >= 1.0f)
                                        return true;
                        }

                        return false;
                }
        }
}
