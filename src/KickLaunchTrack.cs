/*
 * When the referenced kick module is kicked, this switches world music tracks. Each index flagged
 * in shouldBePlaying fades in and every other index fades out over fadeDuration seconds. With
 * oneTimeOnly, the handler unsubscribes itself on the first kick.
 */
using UnityEngine;

public class KickLaunchTrack : MonoBehaviour
{
	public BackgroundMusicSO.MusicTrack_PlaySettings shouldBePlaying;

	public KickModule kickM;

	public bool oneTimeOnly = true;

	public float fadeDuration = 5f;

	public void Start()
	{
		kickM.Event_Kicked += Apply;
	}

	public void Apply(NPC kicker, Vector2 position, Vector2 direction)
	{
		if (oneTimeOnly)
		{
			kickM.Event_Kicked -= Apply;
		}
		for (int i = 0; i < shouldBePlaying.ShouldPlay.Length; i++)
		{
			if (shouldBePlaying.ShouldPlay[i])
			{
				GameManager.SoundSystem.WorldMusic.PlayTrack(i, fadeDuration);
			}
			else
			{
				GameManager.SoundSystem.WorldMusic.StopTrack(i, fadeDuration);
			}
		}
	}
}
