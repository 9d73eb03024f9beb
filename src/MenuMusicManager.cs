/*
 * Plays the menu playlist clip from an offset chosen by where the player came from, then
 * reschedules itself for the end of the clip so it keeps looping. The first play comes 0.2 s after
 * Start, or on the camera mask's first transition start. The handler then unsubscribes, so it
 * fires only once.
 */
using UnityEngine;

public class MenuMusicManager : MonoBehaviour {
    private int timesPlayed = 0;

    private void Start() {
        if(MenuUIManager.Instance.cameraMask == null) {
            Invoke("PlayMusic", 0.2f);
        }
        else {
            MenuUIManager.Instance.cameraMask.OnTransitionStart += HandleOnTransitionStart;
        }
    }

    void HandleOnTransitionStart() {
        MenuUIManager.Instance.cameraMask.OnTransitionStart -= HandleOnTransitionStart;
        PlayMusic();
    }

    private void PlayMusic() {
        float musicStartTime = 0f;
        

        // During a level-up, and for any toMenuFrom value outside 0–3, the offset stays at 0.
        if(!GameState.Instance.levelingUp) {
            int toMenuFrom = PreviewLabs.PlayerPrefs.GetInt("toMenuFrom");
            switch (toMenuFrom) {
                case 0:
                    // from intro
                    if(PreviewLabs.PlayerPrefs.GetBool("introPlayed"))
                        musicStartTime = 18.000f;
                    else
                        musicStartTime = 0.000f;
                    break;

                case 1:
                    // from game
                    musicStartTime = 18.000f;
                    break;

                case 2:
                    // from game over
                    musicStartTime = 52.753f;
                    break;

                case 3:
                    // from unlock
                    musicStartTime = 52.753f;
                    break;
            }
        }
        // After the first play, a loop never restarts before 18 s. For example, a fresh start from
        // the intro at 0 loops from 18 afterwards.
        if(timesPlayed>0 && musicStartTime<18f)
            musicStartTime = 18f;

        if(Debug.isDebugBuild)
            Debug.Log("Music Start Time: "+musicStartTime+" because timesPlayed: "+timesPlayed+" introPlayed: "+PreviewLabs.PlayerPrefs.GetBool("introPlayed"));
        MasterAudioExtensions.TriggerPlaylistClip("SGMainMenu", musicStartTime);
        // The next play is scheduled for the time left in the clip. For example, a 120 s clip
        // started at 52.753 plays again after 67.247 s.
        float loopTime = DarkTonic.MasterAudio.MasterAudio.OnlyPlaylistController.CurrentPlaylistClip.length-musicStartTime;
        Invoke("PlayMusic", loopTime);
        timesPlayed++;
    }
}
