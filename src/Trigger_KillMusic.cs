/*
 * When a Piku enters the trigger, each world music track is set to play or stop with a fade. Entry
 * i of ShouldPlay decides track i, and fadeDuration is passed to every call.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Trigger_KillMusic : MonoBehaviour {
        
    public BackgroundMusicSO.MusicTrack_PlaySettings shouldBePlaying;
    public float fadeDuration = 3f;

    private void OnTriggerEnter2D(Collider2D collision) {

        if(!collision.IsPiku()) return;

        for (int i = 0; i < shouldBePlaying.ShouldPlay.Length; i++) {
            if(shouldBePlaying.ShouldPlay[i]) GameManager.SoundSystem.WorldMusic.PlayTrack(i, fadeDuration);
            else GameManager.SoundSystem.WorldMusic.StopTrack(i, fadeDuration);
        }

    }

}
