/*
 * Drives one bonus-stage entry in the stage-select dialog. Init reads from player prefs whether
 * the stage is unlocked, which harder rows were opened, and a state for each of four missions at
 * three difficulties. It then paints the medals and hides or shows the locked visuals. A mission
 * state of 2 marks a medal earned in the last play. Init saves it back as 1, and
 * ClearJustCompleted later turns the displayed medal on. SetJustUnlocked stores the unlock and
 * shows the newly opened stage.
 */
using System;
using UnityEngine;

[Serializable]
public class BonusStageData : StageData
{
  public int _MedalsToUnlock;
  public TextMesh _StageName;
  public Renderer[] _MedalsDefault;
  public GameObject _MedalsHardRoot;
  public Renderer[] _MedalsHard;
  public GameObject _MedalsInsineRoot;
  public Renderer[] _MedalsInsine;

  /// <summary>
  /// Setting the value also toggles the stage name, so the name and the lock icon are never shown
  /// together.
  /// </summary>
  public override bool IconLockedVisible
  {
    get
    {
      return base.IconLockedVisible;
    }
    set
    {
      base.IconLockedVisible = value;
      _StageName.gameObject.SetActive(!value);
    }
  }

  public override int NumMedalsToUnlock
  {
    get
    {
      return _MedalsToUnlock;
    }
  }

  /// <summary>
  /// The medal arrays and the dialog's medal materials need at least four entries each. The base
  /// Init must run first.
  /// </summary>
  public override void Init( int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
  {
    base.Init(nSelectedStage, coDialog, eStageType);

    m_bCompleted = false;
    // A missing key reads as 0, which means locked.
    m_bUnlocked = PlayerPrefsWrapper.GetIntCloud(m_sStageStatusKey, 0) != 0;
    m_bBtnHardPressed = (PlayerPrefsWrapper.GetIntCloud("Btn_Hard_St" + m_sStageStatusKey, 0) == 1);
    m_bBtnInsinePressed = (PlayerPrefsWrapper.GetIntCloud("Btn_Insine_St" + m_sStageStatusKey, 0) == 1);

    // Column j of _MissionsComplete is the difficulty index. Only a stored value of 1 lights a
    // medal, so a value of 2 shows as off until ClearJustCompleted.
    for (int i = 0; i < 4; i++)
    {
      _MissionsComplete[i, 0] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, i, EGameDifficulty.Default, eStageType), 0);
      _MissionsComplete[i, 1] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, i, EGameDifficulty.Hard, eStageType), 0);
      _MissionsComplete[i, 2] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, i, EGameDifficulty.Insane, eStageType), 0);
      _MedalsDefault[i].material  = _MissionsComplete[i, 0] == 1 ? coDialog._MaterialMedalsOn[i] : coDialog._MaterialMedalsOff[i];
      _MedalsHard[i].material     = _MissionsComplete[i , 1] == 1 ? coDialog._MaterialMedalsOn[i] : coDialog._MaterialMedalsOff[i];
      _MedalsInsine[i].material   = _MissionsComplete[i, 2] == 1 ? coDialog._MaterialMedalsOn[i] : coDialog._MaterialMedalsOff[i];
      // Values of 2 are written back as 1, so the next Init treats them as plainly completed.
      for (int j = (int)EGameDifficulty.Default; j < 3; j++)
      {
        if (_MissionsComplete[i, j] == 2)//medal was just completed
          PlayerPrefsWrapper.SetIntCloud(MissionsManager.GetNameForMission(m_nStageNumber, i, (EGameDifficulty)j, eStageType), 1);
      }
    }

    // A harder row stays hidden while the difficulty below it has a just-completed mission.
    // ShowSmallMedalsRows reveals it later.
    _MedalsHardRoot.SetActive( HardUnlocked && !IsMissionJustCompleted( EGameDifficulty.Default));
    _MedalsInsineRoot.SetActive( InsineUnlocked && !IsMissionJustCompleted( EGameDifficulty.Hard));

    // This overrides the stored flags only after the medals have been painted.
    if (GameSettings.UnlockAll)
    {
      m_bUnlocked = true;
      m_bCompleted = true;
    }

    if (m_bUnlocked)
    {
      if (_Line)
      {
        Util.SetMaterialColor(_Line.material, coDialog._ColorStageUnlocked);
      }
    }
    else
    {
      // The parent of the first default medal is treated as the container for the whole medal
      // display.
      _MedalsDefault[0].transform.parent.gameObject.SetActive(false);

      if (_Line)
        Util.SetMaterialColor(_Line.material, coDialog._ColorStageLocked);

      // With no touch-down object set, the button is still enabled below. SetJustUnlocked restores
      // the object.
      _Button._GameObjectOnTouchDown = null;
    }

    _Button.Enabled = true;
    _Locked.SetActive(!m_bUnlocked);

    _BkgLeft.gameObject.SetActive(m_bUnlocked);
    _StageName.gameObject.SetActive(m_bUnlocked);
  }

  /// <summary>
  /// Shows each harder row based only on its unlock, without the just-completed check that Init
  /// uses.
  /// </summary>
  public override void ShowSmallMedalsRows()
  {
    _MedalsHardRoot.SetActive(HardUnlocked);
    _MedalsInsineRoot.SetActive(InsineUnlocked);
  }

  /// <summary>
  /// Acts only on a state of 2. It marks the mission as 1, then activates that medal and gives it
  /// the on material for its difficulty.
  /// </summary>
  public override void ClearJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
  {
    if (_MissionsComplete[nMissionIndex, (int)eDifficulty] == 2)
    {
      _MissionsComplete[nMissionIndex, (int)eDifficulty] = 1;
      switch (eDifficulty)
      {
        case EGameDifficulty.Default:
          _MedalsDefault[nMissionIndex].gameObject.SetActive(true);
          _MedalsDefault[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
          break;
        case EGameDifficulty.Hard:
          _MedalsHard[nMissionIndex].gameObject.SetActive(true);
          _MedalsHard[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
          break;
        case EGameDifficulty.Insane:
          _MedalsInsine[nMissionIndex].gameObject.SetActive(true);
          _MedalsInsine[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
          break;
      }
    }
  }

  /// <summary>
  /// The unlock is stored under the stage status key, so the next Init reads this stage as
  /// unlocked.
  /// </summary>
  public override void SetJustUnlocked()
  {
    m_bUnlocked = true;
    JustUnlocked = true;
    ExclamationMarkVisible = true;
    _MedalsDefault[0].transform.parent.gameObject.SetActive(true);
    _Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;
    if (_Line)
    {
      Util.SetMaterialColor(_Line.material, m_CODialogSelectStage._ColorStageUnlocked);
    }
    _Locked.SetActive(true);

    _BkgLeft.gameObject.SetActive(m_bUnlocked);
    _StageName.gameObject.SetActive(false);
    PlayerPrefsWrapper.SetIntCloud(m_sStageStatusKey, 1);
  }
}
