/*
 * The game's languages. The value indexes each line's translations (staticDialSegment.segment),
 * in the order Platform_LanguageSettings maps the system languages; EN, the first, is the default.
 */
public enum languageEnum
{
    EN,
    FR,
    ES,
    JP,
    KOR,
    IT,
    GER,
    SCH,
    TCH,
    PTBR,
    RUS
}
