/*
 * Each late update, destroys the whole GameObject if no ParticleSystem is found on it or its
 * children.
 */
using UnityEngine;

public class AutoDestroyParticle : MonoBehaviour {

    private ParticleSystem _particles;
	ParticleSystem particles
    {
        get
        {
            if (_particles == null)
                _particles = GetComponentInChildren<ParticleSystem>();
            return _particles;
        }
    }

    void LateUpdate()
    {
        if (particles == null)
        {
            Destroy(gameObject);
            return;
        }
        // Only the finished component is destroyed, so on later frames the getter finds the next
        // child system. Once none remain, the object itself goes.
        if (!particles.IsAlive())
            Destroy(particles);
    }
    	
}
