/*
 * Start parses a fixed receipt text of key:value lines: it checks the header, logs every two-part
 * pair in debug builds, and then sets isVerifySuccess only when a line reads exactly "status:0"
 * and the first product_id line splits into exactly two parts. A missing header or status logs a
 * failure message in debug builds.
 */
using UnityEngine;

public class testScript : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		const string message = @"[VerifyReceipt]
status:0
detail:0000
message:정상검증완료.
count:1
{prodcut}
log_time:20160703102520
appid:YOUR_APP_ID
product_id:0910053403
charge_amount:2500.0
tid:
detail_pname:
bp_info:
tcash_flag:null";

		{
			bool isVerifySuccess = false;

			// Both line-ending styles are accepted, and blank lines are dropped.
			string[] resultLines = message.Split (new string[] {
				"\r\n",
				"\n"
			}, System.StringSplitOptions.RemoveEmptyEntries);

			if (resultLines [0].Trim () == "[VerifyReceipt]") {
				if (Debug.isDebugBuild) {
					for (int n = 0; n < resultLines.Length; n++) {
						string[] pair = resultLines [n].Split (new char[] { ':' });

						// Lines with no colon, such as "{prodcut}", or with more than one colon
						// are skipped, while "tid:" still yields two parts, the second empty.
						if (pair.Length == 2) {
							Debug.Log (pair [0] + " : " + pair [1]);
						}
					}
				}

				for (int n = 0; n < resultLines.Length; n++) {
					if (resultLines [n] == "status:0") {
						isVerifySuccess = true;
						break;
					}
				}

				if (isVerifySuccess) {
					// The flag is cleared here so it stays set only if a well-formed product_id
					// line is found.
					isVerifySuccess = false;

					for (int n = 0; n < resultLines.Length; n++) {
						if (resultLines [n].StartsWith ("product_id", System.StringComparison.Ordinal)) {
							string[] pair = resultLines [n].Split (new char[] { ':' });

							if (pair.Length == 2) {
								isVerifySuccess = true;
							}
							break;
						}
					}
				} else {
					if (Debug.isDebugBuild) {
						Debug.Log ("Product purchase failed.");
					}
				}
			} else {
				if (Debug.isDebugBuild) {
					Debug.Log ("Product purchase failed.");
				}
			}
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
