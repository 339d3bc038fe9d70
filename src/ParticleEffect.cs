/*
 * Wraps the ParticleSystem components on one GameObject so they can be moved, tinted and fired
 * together. Start caches them and must run before any Fire or Stop, because every Fire reads trans
 * and parts; ParticleHub calls it directly on fresh clones. The Fire overloads that return void
 * emit a burst at once. The IEnumerator overloads are coroutines: they move the transform, wait
 * for two end-of-frame points, and then either Play the systems or Emit a burst.
 */
using UnityEngine;
using System.Collections;

public class ParticleEffect : MonoBehaviour
{
    /// <summary>
    /// Holds every ParticleSystem component on this GameObject itself; subParts holds only those on
    /// the first child.
    /// </summary>
    private ParticleSystem[] parts;
    private ParticleSystem[] subParts;
    
    [HideInInspector] public Transform trans;
    [HideInInspector] public bool started;
    
    public void Start()
    {
        // The started flag turns a second call into a no-op, so Unity's own Start after a manual
        // call leaves the cached arrays as they were.
        if( started )
            return;
        
        parts = GetComponents< ParticleSystem >();
        trans = transform;
        started = true;
        
        if( trans.childCount > 0 )
            subParts = trans.GetChild(0).GetComponents< ParticleSystem >();
    }
    
    public void Stop()
    {
        if( !started )
            return;
        
        // Clear after Stop removes particles that are already alive, so the effect vanishes at
        // once instead of dying out.
        foreach( ParticleSystem curPts in parts )
        {
            curPts.Stop();
            curPts.Clear();
        }
    }
    
    /// <summary>
    /// Emits immediately with whatever start color the systems last had. The color overloads
    /// overwrite startColor, so later uncolored fires inherit that color.
    /// </summary>
    internal void Fire( Vector3 pos, int burstParticles )
    {
        trans.position = pos;
        foreach( ParticleSystem curPts in parts )
        {
            curPts.Emit( burstParticles );
        }
    }
    
    internal void Fire( Vector3 pos, Color color, int burstParticles )
    {
        trans.position = pos;
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.startColor = color;
            curPts.Emit( burstParticles );
        }
    }
    
    internal void Fire( Vector3 pos, Quaternion rot, Color color, int burstParticles )
    {
        trans.position = pos;
        trans.rotation = rot;
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.startColor = color;
            curPts.Emit( burstParticles );
        }
    }
    
    public IEnumerator Fire( Vector3 pos )
    {
        trans.position = pos;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        foreach( ParticleSystem curPts in parts )
        {
            // Systems that are already playing are left alone, so firing an active effect moves it
            // without restarting it.
            if( !curPts.isPlaying )
            {
                curPts.Play();
            }
        }
        
        yield return null;
    }
    
    public IEnumerator Fire( Vector3 pos, Vector3 normal, float burstsParticles )
    {
        trans.position = pos;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        // The up axis is pointed along normal only after the two waits, so the rotation is applied
        // later than the position.
        trans.up = normal;
        
        foreach( ParticleSystem curPts in parts )
        {
            // The float count is truncated, so 7.9 emits 7 particles and anything below 1 emits
            // none.
            curPts.Emit( (int)burstsParticles );
        }
        
        yield return null;
    }
    
    public IEnumerator Fire( Vector3 pos, Quaternion rotation, float burstsParticles )
    {
        trans.position = pos;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        trans.rotation = rotation;
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.Emit( (int)burstsParticles );
        }
        
        yield return null;
    }
    
    public IEnumerator Fire( Vector3 pos, Quaternion rot )
    {
        trans.position = pos;
        trans.rotation = rot;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.Play();
        }
        
        yield return null;
    }
    
    public IEnumerator Fire( Vector3 pos, Color startColor )
    {
        trans.position = pos;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.Play();
        }
        
        yield return null;
    }
    
    public IEnumerator Fire( Vector3 pos, Quaternion rot, Color color )
    {
        trans.position = pos;
        trans.rotation = rot;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.Play();
        }
        
        yield return null;
    }
    
    public IEnumerator Fire( Vector3 pos, Color startColor, int burstsParticles, Quaternion rot )
    {
        trans.position = pos;
        trans.rotation = rot;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.startColor = startColor;
            curPts.Emit( burstsParticles );
        }
        
        yield return null;
    }
    
    public virtual IEnumerator Fire( Vector3 pos, Color startColor, Quaternion rot )
    {
        trans.position = pos;
        trans.rotation = rot;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        if( subParts != null )
        {
            foreach( ParticleSystem curPts in subParts )
            {
                curPts.startColor = startColor;
            }
        }
        
        foreach( ParticleSystem curPts in parts )
        {
            curPts.startColor = startColor;
            curPts.Play();
        }
        
        yield return null;
    }
}
