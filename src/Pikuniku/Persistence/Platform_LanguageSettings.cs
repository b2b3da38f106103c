/*
 * Sets the language in a Settings object from the operating system language that Unity reports,
 * with a public wrapper around the private mapping. Only the eleven listed system languages are
 * handled. Any other language, including unlisted Chinese variants, leaves settings.Language as it
 * was, so a value set earlier is kept.
 */
using UnityEngine;

namespace Pikuniku.Persistence
{
	public class Platform_LanguageSettings
	{
		private static void SaveSystemDesiredLanguage(Settings settings)
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.English:
					settings.Language = languageEnum.EN;
					break;
				case SystemLanguage.French:
					settings.Language = languageEnum.FR;
					break;
				case SystemLanguage.Spanish:
					settings.Language = languageEnum.ES;
					break;
				case SystemLanguage.Japanese:
					settings.Language = languageEnum.JP;
					break;
				case SystemLanguage.Korean:
					settings.Language = languageEnum.KOR;
					break;
				case SystemLanguage.Italian:
					settings.Language = languageEnum.IT;
					break;
				case SystemLanguage.German:
					settings.Language = languageEnum.GER;
					break;
				case SystemLanguage.ChineseSimplified:
					settings.Language = languageEnum.SCH;
					break;
				case SystemLanguage.ChineseTraditional:
					settings.Language = languageEnum.TCH;
					break;
				// Every Portuguese system locale maps to PTBR, because Unity reports Portuguese as
				// a single value.
				case SystemLanguage.Portuguese:
					settings.Language = languageEnum.PTBR;
					break;
				case SystemLanguage.Russian:
					settings.Language = languageEnum.RUS;
					break;
			}
		}
		#region Togble
		/// <summary>
		/// This is the only way in from outside the class, and it forwards the settings object
		/// unchanged.
		/// </summary>
		public static void CallSaveSystemDesiredLanguage(Settings settings)
		{
			SaveSystemDesiredLanguage(settings);
		}
		#endregion
	}
}
