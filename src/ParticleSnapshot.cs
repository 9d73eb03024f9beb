/*
 * Stores the live particles of a particle system as one pipe-separated string under the key
 * starMap and can later rebuild them into another system. TakeSnapshot writes five numbers per
 * particle: position x, y and z, rotation and size, each followed by a pipe. GetSnapshot splits
 * that string, parses the numbers and passes the particles to SetParticles on particleMap. Start
 * sets particleMap to this object's own particle system when none is assigned.
 */
using UnityEngine;
using System.Text;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSnapshot : MonoBehaviour {
    public ParticleSystem particleMap;

    void Start() {
        if (particleMap == null)
            particleMap = particleSystem;
    }

    /// <summary>
    /// The new particles replace the stored map, so every call saves only the current
    /// snapshot.
    /// </summary>
    public void TakeSnapshot(ParticleSystem theParticleSystem) {
        int particles = theParticleSystem.particleCount;
        // The array is sized to the current count so that GetParticles can fill every slot.
        ParticleSystem.Particle[] points = new ParticleSystem.Particle[particles];

        theParticleSystem.GetParticles(points);

        StringBuilder sb = new StringBuilder(4096);
        Vector3 v;

        foreach (ParticleSystem.Particle p in points) {
            v = p.position;
            // Values are written with the default ToString and read back with float.Parse, and
            // both use the current culture.
            sb.Append(v.x.ToString()).Append("|");
            sb.Append(v.y.ToString()).Append("|");
            sb.Append(v.z.ToString()).Append("|");
            sb.Append(p.rotation.ToString()).Append("|");
            sb.Append(p.size.ToString()).Append("|");
            if (Debug.isDebugBuild)
                Debug.Log(v.x.ToString() + " " + v.y.ToString() + " " + v.z.ToString() + " " + p.rotation.ToString() + " " + p.size.ToString());
        }

        PreviewLabs.PlayerPrefs.SetString("starMap", sb.ToString());
    }

    public void GetSnapshot() {
        string prefKey = "starMap";
        if (PreviewLabs.PlayerPrefs.HasKey(prefKey)) {
            string[] textPoints = PreviewLabs.PlayerPrefs.GetString(prefKey).Split('|');
            // Each value ends with a pipe, so Split leaves an empty last element, which Length - 1
            // drops. Example: two particles give 10 values and 11 pieces.
            float[] floatPoints = new float[textPoints.Length - 1];
            for (int i = 0; i < textPoints.Length - 1; i++) {                
                floatPoints[i] = float.Parse(textPoints[i]);
            }

            // Five floats per particle; a leftover of fewer than five values is dropped by the
            // integer division.
            int particles = floatPoints.Length / 5;
            ParticleSystem.Particle[] points = new ParticleSystem.Particle[particles];

            int index = 0;
            int textIndex = 0;
            while (index < particles) {
                points[index].position = new Vector3(floatPoints[textIndex], floatPoints[textIndex + 1], floatPoints[textIndex + 2]);
                points[index].rotation = floatPoints[textIndex+3];
                points[index].size = floatPoints[textIndex + 4];                    
                ++index;
                textIndex += 5;
            }

            particleMap.SetParticles(points, particles);
        }
    }
}
