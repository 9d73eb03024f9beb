/*
 * Runs the help and options panel: it switches between the main, help and credits screens and
 * handles sign-in, audio and save-restore controls. FB login and game-services sign-in each
 * subscribe a callback, set a busy flag and start the request. Each callback removes itself,
 * clears the flag and updates its label. The sound and music toggles write the new state to
 * PreviewLabs.PlayerPrefs and bring GameState in line with it. Restoring a saved game asks for
 * confirmation first and needs a connected save manager.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using PreviewLabs;

public class HelpUI : MonoBehaviour {

	public GameObject mainMenuScreen;
	public GameObject helpScreen;
	public GameObject creditScreen;
	public GameObject promoCodeButton;
	
	[Header("Help")]
	public GameObject helpButton;
	public GameObject helpRod;
	
	[Header("Connect (Google Play)")]
	public GameObject recoverButton;
	public GameObject recoverRod;
	public GameObject loginButton;
	public GameObject loginRod;
	
	public Image loginImage;
	public Sprite gameCenterSprite;
	public Text loginLabel;
	public Text fbLoginLabel;
	
	/// <summary>
	/// Counts game-services toggles since the last successful sign-in or completed sign-out.
	/// </summary>
	int signinAttempts = 0;
	/// <summary>
	/// True while an FB login or logout is pending, so repeated taps are ignored until the callback
	/// arrives.
	/// </summary>
	bool fbLoginBusy = false;
	bool loginBusy = false;
	
	void Awake() {
		if (promoCodeButton != null) {
			if (GameParameters.Instance.promoCodeActive) {
				promoCodeButton.SetActive(true);
			} else {
				promoCodeButton.SetActive(false);
			}
		}
	}

	void OnEnable () {
		if (Debug.isDebugBuild) {
			Debug.Log ("FB LOGGED IN: " + FB.IsLoggedIn);
		}

		// Labels are refreshed on every enable, because login state may have changed while the
		// panel was closed.
		if (FB.IsLoggedIn) {
			fbLoginLabel.text = GameStrings.Get("LOGOUT");
		} else {
			fbLoginLabel.text = GameStrings.Get("LOGIN");
		}

		if (Singlet<GameServices>.Instance.isAuthenticated) {
			if(loginLabel != null)
				loginLabel.text = GameStrings.Get("LOGOUT");
		}else{
			if(loginLabel != null)
				loginLabel.text = GameStrings.Get("LOGIN");
		}

		//help button hidden for languages other than English
		if (PreviewLabs.PlayerPrefs.GetString("systemLanguage") != "en") {
			if (helpButton != null)
				helpButton.SetActive(false);
			
			if (helpRod != null)
				helpRod.SetActive(false);
			
		}

		// Each opening starts on the main screen, whatever subscreen was left open.
		helpScreen.SetActive (false);
		creditScreen.SetActive (false);
		mainMenuScreen.SetActive (true);
	}

	public void CloseWindow () {
		Singlet<MenuUIManager>.Instance.CloseHelp ();
	}

	public void GoToFacebookURL () {
		Application.OpenURL ( "https://www.facebook.example/game" );
	}

	public void GoToTwitterURL () {
		Application.OpenURL ( "https://twitter.example/game" );
	}

	public void GoToVallavikURL () {
		Application.OpenURL ( "http://www.studio.example/#games" );
	}

	public void OnHelpOpen () {
		mainMenuScreen.SetActive(false);
		helpScreen.SetActive(true);
	}

	public void OnHelpClose () {
		helpScreen.SetActive (false);
		mainMenuScreen.SetActive(true);
	}

	public void OnRate () {
		Singlet<MenuUIManager>.Instance.RateTheGame();
	}

	public void ToggleFBLogin () {
		if (fbLoginBusy)
			return;

		if (!FB.IsLoggedIn) {
			// With the stored grant flag set, FB authentication starts here. Without it, the help
			// window closes and the friends window opens once it has closed.
			if (PreviewLabs.PlayerPrefs.GetBool("faceBookStarsGranted", false)) {
				Singlet<FBFriendScores>.Instance.OnAuthenticate -= OnFBAuthenticate;
				Singlet<FBFriendScores>.Instance.OnAuthenticate += OnFBAuthenticate;
				Singlet<FBFriendScores>.Instance.Init ();
				fbLoginBusy = true;
			} else {
				Singlet<MenuUIManager>.Instance.OnWindowClosed -= OnWindowCloseOpenFriends;
				Singlet<MenuUIManager>.Instance.OnWindowClosed += OnWindowCloseOpenFriends;
				Singlet<MenuUIManager>.Instance.CloseHelp();
			}
		} else {
			// Clears the stored preference before logging out.
			PreviewLabs.PlayerPrefs.SetBool("useFacebook", false);

			fbLoginBusy = true;
			Singlet<FBFriendScores>.Instance.OnSignout -= OnFBSignout;
			Singlet<FBFriendScores>.Instance.OnSignout += OnFBSignout;
			Singlet<FBFriendScores>.Instance.Logout();
		}
	}

	void OnFBSignout () {
		Singlet<FBFriendScores>.Instance.OnSignout -= OnFBSignout;
		fbLoginBusy = false;
		fbLoginLabel.text = GameStrings.Get("LOGIN");
		DialogWindowManager.Open(GameStrings.Get("FBLOGOUTSUCCESSFUL"));
	}

	/// <summary>
	/// The label and the switch to the friends window change only on success; a failure just clears
	/// the busy flag.
	/// </summary>
	void OnFBAuthenticate (bool success) {
		Singlet<FBFriendScores>.Instance.OnAuthenticate -= OnFBAuthenticate;
		fbLoginBusy = false;
		if (success) {
			fbLoginLabel.text = GameStrings.Get("LOGOUT");
			Singlet<MenuUIManager>.Instance.OnWindowClosed -= OnWindowCloseOpenFriends;
			Singlet<MenuUIManager>.Instance.OnWindowClosed += OnWindowCloseOpenFriends;
			Singlet<MenuUIManager>.Instance.CloseHelp();
		}
	}

	/// <summary>
	/// Unsubscribes first, so the friends window opens only on the first close after the request.
	/// </summary>
	void OnWindowCloseOpenFriends (string obj) {
		Singlet<MenuUIManager>.Instance.OnWindowClosed -= OnWindowCloseOpenFriends;
		Singlet<MenuUIManager>.Instance.OpenFriends();
	}

	public void OnCreditsOpen () {
		mainMenuScreen.SetActive(false);
		creditScreen.SetActive(true);
	}
	
	public void OnCreditsClose () {
		creditScreen.SetActive (false);
		mainMenuScreen.SetActive(true);
	}

	public void ToggleSound () {
		// Writes the negated stored flag. For example, stored false writes true, and if
		// GameState.soundMuted is still false it is toggled once, so both end up true.
		bool soundOn = !PreviewLabs.PlayerPrefs.GetBool("soundMuted", false);
		PreviewLabs.PlayerPrefs.SetBool("soundMuted", soundOn);
		if (Singlet<GameState>.Instance.soundMuted != soundOn) {
			Singlet<GameState>.Instance.ToggleMuteSound();
		}
	}
	
	public void ToggleMusic () {
		// Same scheme as ToggleSound, for music.
		bool musicOn = !PreviewLabs.PlayerPrefs.GetBool("musicMuted", false);
		PreviewLabs.PlayerPrefs.SetBool("musicMuted", musicOn);
		if (Singlet<GameState>.Instance.musicMuted != musicOn) {
			Singlet<GameState>.Instance.ToggleMuteMusic();
		}
	}

	public void ToggleSignIntoGameServices(){
		if(Debug.isDebugBuild) Debug.Log ("authenticated: " + Singlet<GameServices>.Instance.isAuthenticated + " loginBusy: " + loginBusy);
		// The counter resets once sign-in succeeds or sign-out completes, so only repeated failed
		// sign-ins show the attempts dialog.
		if (loginBusy)
			return;

		signinAttempts += 1;

		// Second tap without a reset: the count goes 1 to 2, the dialog shows, and loginBusy stays
		// false. A failed sign-in leaves the count at 1, so every later tap shows the dialog.
		if (signinAttempts > 1) {
			DialogWindowManager.Open( GameStrings.Get("SIGNINATTEMPTS") );
			return;
		}

		loginBusy = true;

		// Signs out when authenticated and signs in otherwise; the handler is removed before it is
		// added, so it is attached once.
		if (Singlet<GameServices>.Instance.isAuthenticated) {
			Singlet<GameServices>.Instance.OnSignout -= HandleSignOutOfGameServices;
			Singlet<GameServices>.Instance.OnSignout += HandleSignOutOfGameServices;
			Singlet<GameServices>.Instance.SignOut();
		} else {
			Singlet<GameServices>.Instance.OnAuthenticate -= HandleSignIntoGameServices;
			Singlet<GameServices>.Instance.OnAuthenticate += HandleSignIntoGameServices;
			Singlet<GameServices>.Instance.SignIn(false);
		}
	}

	public void RestoreGame(){
		if (Singlet<SavedGameManager>.Instance.IsConnected()) {
			// Only a YES answer restores; CANCEL closes the dialog and does nothing else.
			DialogWindowManager.Open (GameStrings.Get("CONFIRMRESTORE"), new DialogWindowResult[] {DialogWindowResult.YES, DialogWindowResult.CANCEL},(DialogWindowResult r)=>
			                           {
				switch(r){
				case DialogWindowResult.YES:
					Singlet<SavedGameManager>.Instance.RestoreGameData();
					break;
				}
			});
		} else {
			// The provider name fills the placeholder in the MUSTBELOGGEDIN string.
			string availableProvider = null;
				availableProvider = GameStrings.Get("GOOGLEPLAY");

			DialogWindowManager.Open( string.Format( GameStrings.Get("MUSTBELOGGEDIN"), availableProvider ) );
		}
	}

	void HandleOnAuthenticate (bool success) {
		Singlet<GameServices>.Instance.OnAuthenticate -= HandleOnAuthenticate;
		if (success) {
			RestoreGame();
		}
	}

	/// <summary>
	/// Only success resets the attempt count and flips the label; loginBusy is cleared either way.
	/// </summary>
	void HandleSignIntoGameServices(bool success) {
		Singlet<GameServices>.Instance.OnAuthenticate -= HandleSignIntoGameServices;
			if(success){
				signinAttempts = 0;
				loginLabel.text = GameStrings.Get("LOGOUT");
				DialogWindowManager.Open( GameStrings.Get("LOGGEDINTOPLAYSERVICES") );
			}

		loginBusy = false;
	}
	
	/// <summary>
	/// A completed sign-out always resets the attempt count.
	/// </summary>
	void HandleSignOutOfGameServices() {
		Singlet<GameServices>.Instance.OnSignout -= HandleSignOutOfGameServices;
		signinAttempts = 0;

			loginLabel.text = GameStrings.Get("LOGIN");
			DialogWindowManager.Open( GameStrings.Get("LOGGEDOUTOFPLAYSERVICES") );

		loginBusy = false;
	}
}
