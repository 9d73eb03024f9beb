/*
 * At Start, if enabled and the material has the named color property, writes the tint to that
 * shared material. If chosen, the fog color brightened by 0.2 per channel, with its alpha lowered
 * by 0.45, is used instead.
 */
using UnityEngine;

public class LightRayManager : MonoBehaviour {
    public bool manageLightRays;
    public Material lightRayMaterial;
    public string property = "_Tint";
    public Color tint;
    public bool useFogColorInstead;
    public SkyAndFogManager skyAndFogManager;

    private void Start() {
        if(manageLightRays && lightRayMaterial!=null && lightRayMaterial.HasProperty(property)) {
            if(useFogColorInstead && skyAndFogManager!=null)
                tint = skyAndFogManager.skyAndFog[skyAndFogManager.skyFogIndex].fogColor+new Color(0.2f,0.2f,0.2f,-0.45f);

            lightRayMaterial.SetColor(property, tint);
        }
    }
}
