/*
 * Builds a static lookup from each direct child's name to the ParticleSystems on that child's own
 * children. Any code can then switch an effect group on or off by name through the static methods,
 * without holding a reference. Awake fills the table, and ShowParticle and HideParticle only
 * toggle emission on the stored systems.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGlobalParticles : MonoBehaviour
{
    /// <summary>
    /// Static, so one table is shared by all instances; Awake clears it, and the last instance to
    /// wake decides its contents.
    /// </summary>
    private static Dictionary<string, List<ParticleSystem>> particleDict = new Dictionary<string, List<ParticleSystem>>();

    void Awake()
    {
        particleDict.Clear();
        int childCount = transform.childCount;
        for(int i = 0; i < childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            int childCountOfChild = child.childCount;
            List<ParticleSystem> particleList = new List<ParticleSystem>();
            for(int j = 0; j < childCountOfChild; ++j)
            {
                // Each grandchild is expected to carry a ParticleSystem, since Show and Hide use
                // every entry in the list.
                particleList.Add(child.GetChild(j).GetComponent<ParticleSystem>());
            }
            // Dictionary.Add throws on a repeated key, so sibling names under this object must be
            // unique.
            particleDict.Add(child.name, particleList);
        }
    }

    public static void ShowParticle(string name, int layer = 0)
    {
        // Names not in the table are ignored here and in HideParticle.
        if(particleDict.ContainsKey(name))
        {
            List<ParticleSystem> particleList = particleDict[name];
            int particleLength = particleList.Count;
            for(int i = 0; i < particleLength; ++i)
            {
                // Layer is set only on each system's own GameObject, and HideParticle leaves it as
                // it is.
                particleList[i].gameObject.layer = layer;
                ParticleSystem.EmissionModule emission = particleList[i].emission;
                // EmissionModule is a struct view onto the system, so writing enabled through this
                // copy still changes the live system.
                emission.enabled = true;
            }
        }
    }

    public static void HideParticle(string name)
    {
        if(particleDict.ContainsKey(name))
        {
            List<ParticleSystem> particleList = particleDict[name];
            int particleLength = particleList.Count;
            for(int i = 0; i < particleLength; ++i)
            {
                ParticleSystem.EmissionModule emission = particleList[i].emission;
                emission.enabled = false;
            }
        }
    }
}
