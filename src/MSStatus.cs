/*
 * Main story segments (MainStory_Manager.CurrentSegment) named by the events that test them, in story
 * order: the scarecrow-face quest, between the beast's event (which ends at 5) and the sunshine robot's
 * (which starts at 10), then the mountain boss explanation (segment 25, as Event_Metro_MissionMountain
 * tests it).
 */
public enum MSStatus
{
    Give_Scarecrow_Face__GO_TO_ME = 5,
    Give_Scarecrow_Face__FIND_HAT = 6,
    Give_Scarecrow_Face__FOUND_HAT = 7,
    Give_Scarecrow_Face_ShouldTryDrawing_REMINDER = 8,
    Give_Scarecrow_Face__INFLUENCE_SCARECROW = 9,
    Give_Scarecrow_Face__AFTER = 10,
    Desert_Boss_Details = 25
}
