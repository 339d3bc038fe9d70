/*
 * Each frame, adds a Perlin-noise push along X and Z to every live particle of this object's
 * ParticleSystem. The push changes over time with offsetSpeed and is scaled by noiseMultScale.
 */
using UnityEngine;

public class ParticleNoiseVelocity : MonoBehaviour 
{
    ParticleSystem particle;
    float random;
    
    public float offsetSpeed;
    public float noiseMultScale;
    public float noiseMapScale;
    
	void Start () 
    {
        particle = GetComponent<ParticleSystem>();
	}
	
	void LateUpdate () 
    {
        ParticleSystem.Particle[] m_Particles = new ParticleSystem.Particle[particle.particleCount + 1];
        int num = particle.GetParticles(m_Particles);
        float force = 0;

        for (int i = 0; i < num; i++)
        {
            // Seeding with the index gives each particle slot the same random value every frame,
            // so its noise track stays stable while time advances. This also resets Unity's global
            // random state.
            Random.seed = i;
            random = Random.Range(-1.0f, 1.0f);
            
            force = MathHelperDonut.Remap01(Mathf.PerlinNoise (Time.time * offsetSpeed / noiseMapScale, random / noiseMapScale ), -1, 1);
            float force1 = MathHelperDonut.Remap01(Mathf.PerlinNoise (random / noiseMapScale, Time.time * offsetSpeed / noiseMapScale), -1, 1);
            
            Vector3 offVec  = new Vector3( force * noiseMultScale, 0, force1 * noiseMultScale );
            
            m_Particles[i].velocity += offVec;
        }

        particle.SetParticles(m_Particles, num);
	}
}
