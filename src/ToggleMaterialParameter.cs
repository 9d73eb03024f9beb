/*
 * Each OnTap notification toggles one named shader property on every material in mats, switching
 * it between the configured value and the value it held before. parameterType selects which getter
 * and setter pair is used, and Float goes to the last branch.
 */
using UnityEngine;

public class ToggleMaterialParameter : MonoBehaviour
{
    public enum MaterialParameterType
    {
        Int,
        Float,
        Color,
        Vector
    }

    public Material[] mats;
    public string parameterName;
    public MaterialParameterType parameterType;

    public float floatValue;
    /// <summary>
    /// Each *Orig field keeps the value read from the last material that was switched on. Every
    /// material that is toggled off is restored to that one value, and before any switch the field
    /// holds its type's default.
    /// </summary>
    float floatValueOrig;

    public int intValue;
    int intValueOrig;
    
    public Color colorValue;
    Color colorValueOrig;

    public Vector4 vectorValue;
    Vector4 vectorValueOrig;

    void Start ()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "OnTap");
    }

    void OnTap()
    {
        if ( Debug.isDebugBuild )
            Debug.Log("Changing Material");

        foreach ( var mat in mats )
        {
            if ( parameterType == MaterialParameterType.Vector )
            {
                Vector4 v = mat.GetVector(parameterName);
                // A material that already holds the configured value is restored instead, so
                // successive taps alternate between the two values.
                if ( v == vectorValue )
                {
                    mat.SetVector(parameterName, vectorValueOrig);
                    continue;
                }
                
                vectorValueOrig = v;
                mat.SetVector(parameterName, vectorValue);
            }
            else if ( parameterType == MaterialParameterType.Color )
            {
                Color c = mat.GetColor(parameterName);
                if ( c == colorValue )
                {
                    mat.SetColor(parameterName, colorValueOrig);
                    continue;
                }
                
                colorValueOrig = c;
                mat.SetColor(parameterName, colorValue);
            }
            else if ( parameterType == MaterialParameterType.Int )
            {
                int v = mat.GetInt(parameterName);
                if ( v == intValue )
                {
                    mat.SetInt(parameterName, intValueOrig);
                    continue;
                }
                
                intValueOrig = v;
                mat.SetInt(parameterName, intValue);
            }
            else
            {
                float f = mat.GetFloat(parameterName);
                // Equality is exact, so only a stored value identical to floatValue counts as
                // toggled on.
                if ( f == floatValue )
                {
                    mat.SetFloat(parameterName, floatValueOrig);
                    continue;
                }
                
                floatValueOrig = f;
                mat.SetFloat(parameterName, floatValue);
            }
        }
    }
}
