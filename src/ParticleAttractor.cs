/*
 * Each LateUpdate while playing, copies live particles into a buffer, pulls each toward the
 * attractor, and writes them back.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private Transform _attractorTransform;
    private ParticleSystem _particleSystem;
    /// <summary>
    /// GetParticles fills at most 1000 entries, so particles beyond that are not moved.
    /// </summary>
    private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[1000];

    public float attractionForce;
    #endregion

    #region MethodDefinitions
    public void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public void LateUpdate()
    {
        if (_particleSystem.isPlaying)
        {
            int count = _particleSystem.GetParticles(_particles);
            Vector3 ourPos = _attractorTransform.position;
            for (int i = 0; i < count; i++)
            {
                if (Vector3.Distance(_particles[i].position, ourPos) < .25f)
                {
                    continue;
                }
                // Offset divided by lifetime squared, times force and deltaTime: offset 4,
                // lifetime 2, force 1, deltaTime 0.02 gives 0.02 units.
                _particles[i].position += (ourPos - _particles[i].position) / _particles[i].remainingLifetime * Time.deltaTime * (attractionForce / _particles[i].remainingLifetime);
            }
            _particleSystem.SetParticles(_particles, count);
        }
    }
    #endregion
}
