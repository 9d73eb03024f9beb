using UnityEngine;
using UnityEngine.UI;

/// <summary>The boot scene (build index 0): IntroLoader with its update manager, the attribution and ad
/// objects that IntroLoader switches on, the ad and push managers, the update progress bar and the loading screen.</summary>
public static class BootScene
{
	public static void Build()
	{
		IntroLoader loader = Scenes.Add<IntroLoader>("IntroLoader");
		loader.updateManager = Scenes.Add<UpdateManager>("UpdateManager");

		// The attribution SDK's object keeps itself across scenes, as the SDK does.
		loader.kochava = Scenes.Add("Kochava");
		loader.kochava.AddComponent<KochavaCallback>();
		loader.kochava.SetActive(false);
		Object.DontDestroyOnLoad(loader.kochava);
		loader.chartboost = Scenes.Add("Chartboost");
		loader.chartboost.SetActive(false);

		Canvas canvas = Scenes.Add<Canvas>("Canvas");
		Slider progress = Scenes.Add<Slider>("UpdateProgress", canvas.transform);
		progress.gameObject.AddComponent<UpdateProgressDisplay>().slider = progress;

		Scenes.Add<AdsManager>("AdsManager");
		Scenes.Add<PushNotificationManager>("PushNotificationManager");

		LoadingScreen loading = Scenes.Add<LoadingScreen>("LoadingScreen");
		loading.screen = Scenes.Add("Screen", loading.transform);
		loading.screen.SetActive(false);
	}
}
