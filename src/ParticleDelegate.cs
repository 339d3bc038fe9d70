/*
 * Forwards each particle collision on this object's ParticleSystem as an OnParticleHit event. It
 * fires once per collision event and passes the event by reference, along with this component.
 */
using UnityEngine;

public class ParticleDelegate : MonoBehaviour
{
    public delegate void OnParticleCollisionDL( ParticleDelegate dl, ref ParticleCollisionEvent collisionEvent );
    public event OnParticleCollisionDL OnParticleHit;

    ParticleCollisionEvent[] collisionEvents = new ParticleCollisionEvent[16];

    void OnParticleCollision( GameObject other )
    {
        int safeLength = GetComponent< ParticleSystem >().GetSafeCollisionEventSize();
        // The buffer only grows, to the size the system reports as safe, and is reused across
        // calls.
        if( collisionEvents.Length < safeLength )
            collisionEvents = new ParticleCollisionEvent[ safeLength ];
        
        
        int numCollisionEvents = GetComponent< ParticleSystem >().GetCollisionEvents( other, collisionEvents );
        for( int i = 0 ; i < numCollisionEvents ; ++i )
        {
            if( OnParticleHit != null )
                OnParticleHit( this, ref collisionEvents[i] );
        }	
    }
}
