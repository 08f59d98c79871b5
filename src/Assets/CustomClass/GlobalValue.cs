/*
 * Process-wide static fields; stage and checkpoint ids start at -1, the game-over flag at false.
 */
using UnityEngine;

public class GlobalValue {

    public static int currentStageID = -1;
    public static int tempLastCheckptID = -1;
    public static int tempLastSupportCheckptID = -1;
    public static bool isFromGameover = false;
}
