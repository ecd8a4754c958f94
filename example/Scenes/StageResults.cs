// The end of a stage: pause, the summary with its missions, game over.
using UnityEngine;

public static partial class Scenes
{
    static void StageResults(Transform gui, DialogManager dm)
    {
        Dialog<DialogQuitStage>(dm, gui, "DialogQuitGame", false);
        Dialog<DialogStageSummary>(dm, gui, "DialogSummaryStage", false);
        Dialog<DialogGameOver>(dm, gui, "DialogGameOver", false);
    }
}
