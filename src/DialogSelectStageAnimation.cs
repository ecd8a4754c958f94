using UnityEngine;
using System.Collections;

/// <summary>
/// The opening of stage selection when it is entered afresh (its navigation buttons still hidden,
/// as after the main menu or a stage): once the fade has gone it shows the stage details, awards
/// the medals just won, shows the stages just unlocked and the next-difficulty hint, then the
/// navigation buttons, _StepTime seconds apart. _BtnCaptureInputFromStages covers the stage
/// buttons meanwhile (the dialog also shows it while the start button is held).
/// </summary>
public class DialogSelectStageAnimation : MonoBehaviour
{
    public DialogSelectStage _DialogSelectStage;
    public TButton _BtnCaptureInputFromStages;
    public float _StepTime = 0.5f;

    void OnEnable()
    {
        DialogSelectStage.EventDialogActivated += EvDialogActivated;
    }

    void OnDisable()
    {
        DialogSelectStage.EventDialogActivated -= EvDialogActivated;
    }

    private void EvDialogActivated()
    {
        // Coming back from another dialog the dialog shows all this itself.
        if (!_DialogSelectStage._NavigationButtons.Visible)
        {
            StopAllCoroutines();
            StartCoroutine(PlayOpening());
        }
    }

    IEnumerator PlayOpening()
    {
        _BtnCaptureInputFromStages.Visible = true;

        _DialogSelectStage.AnimationShowStageDetails();
        yield return new WaitForSeconds(_StepTime);

        if (_DialogSelectStage.AnimationShowMedalJustCompleted())
        {
            yield return new WaitForSeconds(_StepTime);
        }
        _DialogSelectStage.AnimationComletedMedals();

        if (_DialogSelectStage.IsStageJustUnlocked())
        {
            _DialogSelectStage.ShowStageJustUnlocked();
            yield return new WaitForSeconds(_StepTime);
        }

        if (_DialogSelectStage.AnimationShowBtnDifficulty(true))
        {
            yield return new WaitForSeconds(_StepTime);
        }

        _DialogSelectStage.AnimationShowNavigationButtons();
        _BtnCaptureInputFromStages.Visible = false;
    }
}
