using UnityEngine;
using UnityEngine.UI;

/// <summary>The "Intro" scene: IntroController and the references it uses (the intro character, its animators,
/// the camera fade, the UI canvas with the tap-to-skip text, the voice-over, the camera transition, the fonts to
/// cache), the cameras, MasterAudio with the prologue music, and the rewarded-video listener.</summary>
public static class IntroScene
{
	public static void Build()
	{
		Camera main = Scenes.Add<Camera>("Main Camera");
		main.tag = "MainCamera";
		main.gameObject.AddComponent<AudioListener>();
		CameraFade fade = Scenes.Add<CameraFade>("CameraFade", main.transform);
		fade.fadePlane = fade.gameObject.AddComponent<MeshRenderer>();
		fade.fadePlane.enabled = false;

		MenuParts.Audio("IntroPlaylist", "SGPrologue");
		// The rewarded-video listener keeps itself across scenes; it reads the settings, which boot has set by now.
		Scenes.Add<AdsEventListener>("AdsEventListener");

		GameObject character = Scenes.Add("IntroCharacter");
		Animator animator = character.AddComponent<Animator>();
		character.AddComponent<FXHandler>();
		CharacterMotorMenu motor = character.AddComponent<CharacterMotorMenu>();
		Animator stars = Scenes.Add<Animator>("IntroStars");

		GameObject canvas = Scenes.Add("Canvas");
		canvas.AddComponent<Canvas>();
		Text tapToSkip = MenuParts.Text("TapToSkip", canvas.transform, "Tap to skip");
		GameObject screen = Scenes.Add("Screen", canvas.transform);
		screen.AddComponent<ScreenGlass>();

		IntroController intro = Scenes.Add<IntroController>("IntroController");
		intro.charMotor = motor;
		intro.animators = new Behaviour[] { animator, stars };
		intro.cameraFade = fade;
		intro.uiCanvas = canvas;
		intro.voiceOver = intro.gameObject.AddComponent<AudioSource>();
		intro.voiceOver.clip = Resources.Load<AudioClip>("Audio/IntroVoiceOver");
		intro.musicDelay = 0.5f;
		intro.voDelay = 1f;
		intro.exitAnimDelay = 8f;
		intro.menuStartDelay = 10f;
		intro.cameraTransition = MenuParts.UICamera();
		intro.tapToSkipText = tapToSkip.gameObject;
		CacheFont cache = new CacheFont();
		cache.fontGroup = "screen";
		cache.size = 32;
		intro.fonts = new CacheFont[] { cache };
	}
}
