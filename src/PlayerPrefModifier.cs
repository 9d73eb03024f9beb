/*
 * Writes one preference value through the PreviewLabs PlayerPrefs wrapper aliased below, either at
 * Start or after delay seconds via Invoke, then calls Flush. The text in val is parsed as the type
 * chosen by valType. In Add mode the parsed value is added to the stored one, and Int and Float
 * results are capped at maxValue.
 */
using UnityEngine;

using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;


public class PlayerPrefModifier : MonoBehaviour {

	public enum PlayerPrefModType { Set, Add }
	public enum PlayerPrefType { Int, Float, String, Bool }

	public PlayerPrefModType modType;
	public PlayerPrefType valType;

	public float delay;

	public string key =  string.Empty;
	public string val = string.Empty;

	/// <summary>
	/// maxValue caps only the Int and Float branches; for Int it is truncated first, so 2.9 caps at
	/// 2.
	/// </summary>
	public float maxValue = 1.0f;

	// Use this for initialization
	void Start () {
		if (delay > 0.0f) {
			Invoke("SetPlayerPref", delay);
		}else{
			SetPlayerPref();
		}
	}

	public void SetPlayerPref(){
		if (Debug.isDebugBuild){
			Debug.Log("Setting PlayerPref for " + key + " : " + val);
		}

		if (valType == PlayerPrefType.Int) {
			if (modType == PlayerPrefModType.Add) {
				// A missing key counts as 0. Example: stored 3, val "2", maxValue 4 gives min(5,
				// 4) = 4. int.Parse throws if val is not an integer.
				PlayerPrefs.SetInt(key, Mathf.Min(PlayerPrefs.GetInt(key, 0) + int.Parse(val), (int) maxValue));
			}else{
				PlayerPrefs.SetInt(key, Mathf.Min((int) maxValue, int.Parse(val)));
			}
		}else if (valType == PlayerPrefType.String){
            // String and Bool ignore modType and maxValue and always overwrite the stored value.
            PlayerPrefs.SetString(key, val);
        }else if (valType == PlayerPrefType.Float){
			if (modType == PlayerPrefModType.Add) {
				PlayerPrefs.SetFloat(key, Mathf.Min(float.Parse(val) + PlayerPrefs.GetFloat(key, 0), maxValue));
			}else{
				PlayerPrefs.SetFloat(key, Mathf.Min(float.Parse(val), maxValue));
			}
		}else if (valType == PlayerPrefType.Bool){
			PlayerPrefs.SetBool(key, bool.Parse(val));
		}

		// Flush runs once after whichever branch ran, including when no branch matched.
		PlayerPrefs.Flush();
	}

}
