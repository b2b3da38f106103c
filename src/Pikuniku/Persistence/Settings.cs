/*
 * The player's settings (language, volumes, screenshake, rumble, display), kept in the global slot
 * under "Settings". Settings.S is the live copy read from that slot, made on first use with the
 * defaults and the system language; SlotManager.Save stores it back when asked to.
 * The global alias lets the global-namespace files that write Persistence.Settings (or
 * Persistence.DataManager, Persistence.SlotManager, ...) reach this namespace.
 */
global using Persistence = Pikuniku.Persistence;

using System;
using UnityEngine;

namespace Pikuniku.Persistence
{
	[Serializable]
	public class Settings
	{
		public const string Key = "Settings";

		public languageEnum Language = languageEnum.EN;
		public float Volume_Music = 1f;
		public float Volume_SFX = 1f;
		public bool allowScreenshake = true;
		public bool allowRumble = true;
		public bool isFullscreen;
		public bool allowVsync;
		public Vector2Int resolution;
		public int antialiasing;

		public Settings()
		{
			isFullscreen = Screen.fullScreen;
			allowVsync = QualitySettings.vSyncCount == 1;
			resolution = new Vector2Int(Screen.width, Screen.height);
			antialiasing = QualitySettings.antiAliasing;
		}

		public static Settings S
		{
			get
			{
				Slot global = Slot.Global;
				if (global.settings == null)
				{
					global.settings = global.Get<Settings>(Key, null);
					if (global.settings == null)
					{
						global.settings = new Settings();
						Platform_LanguageSettings.CallSaveSystemDesiredLanguage(global.settings);
					}
				}
				return global.settings;
			}
		}
	}
}
