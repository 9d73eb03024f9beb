/*
 * Shares text by opening the Twitter tweet-intent web page, with the text URL-escaped into the
 * query string.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class MyTwitter : MonoBehaviour {
	
	[DllImport ("__Internal")]
	extern static private void TwitterShare(string text);
	
	static public void Share(string text) {
        UnityEngine.Application.OpenURL("http://twitter.com/intent/tweet?text=" + UnityEngine.WWW.EscapeURL(text));
	}
}
