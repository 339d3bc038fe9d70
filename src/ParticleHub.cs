/*
 * Central access point for shared particle effects: the public fields hold effect references, and
 * callers pass one by ref to FireEffect. On first use, a reference whose Start has not run is
 * replaced with an instantiated, started copy parented under the hub. Because the parameter is
 * ref, that copy is written back into the caller's variable, so later calls reuse it. Overloads
 * taking an int burst fire synchronously, and the rest run the effect's coroutine on the hub.
 */
using UnityEngine;

public class ParticleHub : Singleton<ParticleHub>
{
    public ParticleEffect DeepFryerBubbels	 		= null;
    public ParticleEffect JewsergiCupBubble 		= null;
    public ParticleEffect OvenFoodSmoke 				= null;
    public ParticleEffect JubangpplateFoodSmoke = null;
    public ParticleEffect HuraiLiquidBubble 		= null;
    public ParticleEffect ChewParticle 				= null;
    public ParticleEffect OvenLiquidBubble 			= null;
    public ParticleEffect huraiOilbubble 				= null;
    public ParticleEffect domaCutparticle 			= null;
    public ParticleEffect judyHeart 						= null;
    public ParticleEffect pressureSmoke 				= null;

    public void Start()
    {
        // Stop returns early on an effect that was never started, so this matters only if
        // DeepFryerBubbels already points at a started instance.
        OnToolDestroyed();
    }

    void OnToolLoaded()
    {

    }

    void OnToolDestroyed()
    {
        StopEffect( ref DeepFryerBubbels );
    }

    public void FireEffect( ref ParticleEffect effect, Vector3 pos )
    {
        // Every FireEffect overload, like StopEffect, silently ignores a null reference.
        if( effect == null )
            return;

        CheckEffect( ref effect );
        // The coroutine runs on the hub, not on the effect, so disabling or destroying the hub
        // stops it partway through its wait.
        StartCoroutine( effect.Fire( pos ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Vector3 normal, float burstParticles )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        StartCoroutine( effect.Fire( pos, normal, burstParticles ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Quaternion rot, float burstParticles )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        StartCoroutine( effect.Fire( pos, rot, burstParticles ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Quaternion rot, Color color )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        StartCoroutine( effect.Fire( pos, rot, color ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, int burstParticles )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        
        // Int burst overloads call the effect's non-coroutine Fire, so particles are emitted
        // during this call rather than two frames later.
        effect.Fire( pos, burstParticles );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Color startColor, int burstParticles )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        
        effect.Fire( pos, startColor, burstParticles );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Quaternion rot, Color startColor, int burstParticles )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        
        effect.Fire( pos, rot, startColor, burstParticles );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Color startColor )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        StartCoroutine( effect.Fire( pos, startColor ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Quaternion rot )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        
        StartCoroutine( effect.Fire( pos, rot ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Color startColor, Quaternion rot )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        StartCoroutine( effect.Fire( pos, startColor, rot ) );
    }
    
    public void FireEffect( ref ParticleEffect effect, Vector3 pos, Color startColor, int burstSize, Quaternion rot )
    {
        if( effect == null )
            return;
        
        CheckEffect( ref effect );
        StartCoroutine( effect.Fire( pos, startColor, burstSize, rot ) );
    }
    
    public void StopEffect( ref ParticleEffect effect )
    {
        if( effect == null )
            return;
        
        effect.Stop();
    }
    
    private void CheckEffect( ref ParticleEffect effect )
    {
        if( effect == null || effect.started )
            return;
        
        // Example: the first FireEffect(ref OvenFoodSmoke, pos) finds started false, clones the
        // object, and OvenFoodSmoke now points at the clone. The second call sees started true and
        // skips this block.
        effect = ((GameObject)GameObject.Instantiate( effect.gameObject )).GetComponent<ParticleEffect>();
        // Start is called by hand so trans and parts are ready before Fire runs in this same
        // frame; Unity's own Start call later does nothing.
        effect.Start();
        effect.trans.parent = transform;
    }
}
