/*
 * Main story segments (MainStory_Manager.CurrentSegment) named by the events that test them, in story
 * order: the scarecrow-face quest, then the mountain boss explanation (segment 25, as
 * Event_Metro_MissionMountain tests it).
 */
public enum MSStatus
{
    Give_Scarecrow_Face__GO_TO_ME = 19,
    Give_Scarecrow_Face__FIND_HAT = 20,
    Give_Scarecrow_Face__FOUND_HAT = 21,
    Give_Scarecrow_Face_ShouldTryDrawing_REMINDER = 22,
    Give_Scarecrow_Face__INFLUENCE_SCARECROW = 23,
    Give_Scarecrow_Face__AFTER = 24,
    Desert_Boss_Details = 25
}
