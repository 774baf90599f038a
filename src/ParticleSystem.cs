/*
 * Stops the attached Unity particle system once it is no longer alive; the class name hides
 * Unity's own, so the field uses the full type name.
 */
using UnityEngine;

public class ParticleSystem : MonoBehaviour {

    private UnityEngine.ParticleSystem ps;

    public ParticleSystem()
    {
    }

    public void Awake()
    {
        ps = GetComponent<UnityEngine.ParticleSystem>();
    }

    public void Update()
    {
        if(ps && !ps.IsAlive())
        {
            ps.Stop();
        }
    }

}
