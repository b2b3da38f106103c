/*
 * How the current scene is played: the story on one Piku, two players in co-op, or anything else.
 * The single-player spellings used around the code are aliases of STORY; a scene's
 * LevelSpecific.SceneType holds one of these too, hence the SceneType alias.
 */
global using SceneType = PlayMode;

public enum PlayMode
{
    STORY = 0,
    SOLO = STORY,
    Solo = STORY,
    SINGLE = STORY,
    SinglePlayer = STORY,
    NORMAL = STORY,
    CUTSCENE = STORY,
    COOP = 1,
    OTHER = 2
}
