using UnityEngine;

/// <summary>
/// One slot of the upgrade shop: an upgrade's name, a bar of quads for its levels, a plus button
/// with the next level's price and, while an upgrade is in production, a "now" button with the time
/// left and the stars that finish it at once. The looks (colours, materials, texts) come from the
/// shop given to Init. Level -1 means not owned yet: equipment slots then offer to equip it, and
/// their "equip" renderers (_AnimEquip) blink while it can be bought.
/// </summary>
public class ShopSlot : MonoBehaviour
{
    private enum EState
    {
        EQUIP,
        CAN_UPGRADE,
        CAN_NOT_UPGRADE,
        UPGRADING,
        FULL,
    }

    /// <summary>
    /// The upgrade's name in UpgradeManager, Promocje and the weapon details dialog ("Shield",
    /// "SingleShot", "DoubleShot", "Magnet", "Missile", "Laser", "EnergyShield", "MegaBomb").
    /// </summary>
    public string _UpgradeName;
    public ShipEqipmentPrice _EquipmentPrice;
    /// <summary>
    /// Prefab shown by the weapon details dialog for this upgrade.
    /// </summary>
    public GameObject _WeaponDetails;
    public TButton _BtnPlus;
    public TButton _BtnInfo;
    public BlinkRenderer _AnimEquip;
    /// <summary>
    /// Shown instead of _BtnPlus while an upgrade is in production; pays to finish it at once.
    /// </summary>
    public TButton _BtnPlusNow;
    public TextMesh _TextName;
    public TextMesh _TextUpgrade;
    public TextMesh _TextPrice;
    public Renderer _Star;
    public Renderer _Background;
    public Renderer[] _Quads = new Renderer[0];
    public TextMesh _TextTimeLeft;
    public TextMesh _TextPriceNow;

    private DialogUpgradeShop m_COShop;
    private int m_nMaxLevel;
    private bool m_bEquipment;
    private int m_nLevel;
    private int m_nNumUpgrading;
    private int m_nNumStars;
    private bool m_bQuadBlinkOn;
    private GameObject m_GOFxJustCompleted;

    private bool IsUpgrading
    {
        get { return UpgradeManager.singleton.IsUpgradeCounterEnabled(_UpgradeName); }
    }

    /// <summary>
    /// Stars for the level after nLevel; the activation price when not owned (-1).
    /// </summary>
    public int GetUpgradePrice(int nLevel)
    {
        return nLevel >= 0 ? _EquipmentPrice[nLevel] : _EquipmentPrice.ActivationPrice;
    }

    /// <summary>
    /// Whether nNumStars pay the level after nLevel and no upgrade of this slot is in production.
    /// </summary>
    public bool CanBuyUpgrade(int nNumStars, int nLevel)
    {
        return !IsUpgrading && nNumStars >= GetUpgradePrice(nLevel);
    }

    /// <summary>
    /// bEquipment marks the equipment slots (laser, energy shield, mega bomb), which offer to
    /// equip an item not owned yet.
    /// </summary>
    public void Init(int nLevel, int nMaxLevel, DialogUpgradeShop coShop, int nNumStars, bool bEquipment)
    {
        m_COShop = coShop;
        m_nMaxLevel = nMaxLevel;
        m_bEquipment = bEquipment;
        SetUpgradePoints(nLevel, IsUpgrading ? 1 : 0, nNumStars);
    }

    /// <summary>
    /// Redraws the slot for a new number of stars, with the production state as it is now.
    /// </summary>
    public void UpdateSlot(int nNumStars)
    {
        SetUpgradePoints(m_nLevel, IsUpgrading ? 1 : 0, nNumStars);
    }

    /// <summary>
    /// Redraws the slot for level nLevel with nNumUpgrading levels in production, for nNumStars.
    /// </summary>
    public void SetUpgradePoints(int nLevel, int nNumUpgrading, int nNumStars)
    {
        m_nLevel = nLevel;
        m_nNumUpgrading = nNumUpgrading;
        m_nNumStars = nNumStars;

        EState eState;
        if (nLevel >= m_nMaxLevel)
        {
            eState = EState.FULL;
        }
        else if (nNumUpgrading > 0)
        {
            eState = EState.UPGRADING;
        }
        else if (CanBuyUpgrade(nNumStars, nLevel))
        {
            eState = m_bEquipment && nLevel < 0 ? EState.EQUIP : EState.CAN_UPGRADE;
        }
        else
        {
            eState = EState.CAN_NOT_UPGRADE;
        }

        bool bJustCompleted = nLevel > 0 && PlayerPrefsWrapper.GetInt("Quad" + _UpgradeName + "JC", 0) == 1;
        SetQuads(bJustCompleted);

        switch (eState)
        {
            case EState.EQUIP:
                SetLooks(m_COShop._ColorNameEquip, m_COShop._MaterialSlotBkgCanUpgrade, m_COShop._MaterialBtnPlusStarEquip,
                    m_COShop._ColorBtnPlusTextEquip, m_COShop._ColorBtnPlusTextUpgradeEquip);
                break;
            case EState.CAN_UPGRADE:
            case EState.UPGRADING:
                SetLooks(m_COShop._ColorNameCanUpgrade, m_COShop._MaterialSlotBkgCanUpgrade, m_COShop._MaterialBtnPlusStarCanUpgrade,
                    m_COShop._ColorBtnPlusTextCanUpgrade, m_COShop._ColorBtnPlusTextUpgradeCanUpgrade);
                break;
            case EState.CAN_NOT_UPGRADE:
                SetLooks(m_COShop._ColorNameCanNotUpgrade, m_COShop._MaterialSlotBkgCanNotUpgrade, m_COShop._MaterialBtnPlusStarCanNotUpgrade,
                    m_COShop._ColorBtnPlusTextCanNotUpgrade, m_COShop._ColorBtnPlusTextCanNotUpgrade);
                break;
            case EState.FULL:
                SetLooks(m_COShop._ColorNameFull, m_COShop._MaterialSlotBkgFull, m_COShop._MaterialBtnPlusStarFull,
                    m_COShop._ColorBtnPlusTextFull, m_COShop._ColorBtnPlusTextFull);
                break;
        }

        // A promotion on this upgrade shows the price on sale.
        if (eState != EState.FULL && _EquipmentPrice.IsDiscountAvailable)
        {
            _Star.material = m_COShop._MaterialBtnPlusSale;
            _TextPrice.color = m_COShop._ColorBtnPlusSale;
        }

        string strTextID = m_COShop._UpgradeTextID;
        if (eState == EState.FULL)
        {
            strTextID = m_COShop._FullTextID;
        }
        else if (m_bEquipment && nLevel < 0)
        {
            strTextID = m_COShop._EquipTextID;
        }
        _TextUpgrade.text = LocalizationManager.singleton.GetText(strTextID);
        _TextPrice.text = eState == EState.FULL ? "" : GetUpgradePrice(nLevel).ToString();
        _BtnPlus.Enabled = eState == EState.EQUIP || eState == EState.CAN_UPGRADE;

        _BtnPlus.Visible = eState != EState.UPGRADING;
        _BtnPlusNow.Visible = eState == EState.UPGRADING;
        if (eState == EState.UPGRADING)
        {
            UpdateNowButton();
        }

        if (_AnimEquip)
        {
            if (eState != EState.EQUIP)
            {
                _AnimEquip.Stop();
            }
            else if (!_AnimEquip.IsBlinking)
            {
                Color coOff = m_COShop._ColorIconEquip;
                coOff.a = 0;
                _AnimEquip.StartAnim(m_COShop._ColorIconEquip, coOff);
            }
        }

        // The level just completed gets the shop's effect on its quad until the shop closes.
        if (bJustCompleted && !m_GOFxJustCompleted && m_COShop._TutorialFxJustCompleted && nLevel <= _Quads.Length)
        {
            Transform coQuad = _Quads[nLevel - 1].transform;
            m_GOFxJustCompleted = Instantiate(m_COShop._TutorialFxJustCompleted, coQuad.position, coQuad.rotation) as GameObject;
            m_GOFxJustCompleted.transform.parent = coQuad;
        }
    }

    /// <summary>
    /// Removes the effect on the level just completed.
    /// </summary>
    public void DisableFxJustCompleted()
    {
        if (m_GOFxJustCompleted)
        {
            Destroy(m_GOFxJustCompleted);
            m_GOFxJustCompleted = null;
        }
    }

    private void Update()
    {
        if (m_nNumUpgrading == 0)
        {
            return;
        }
        UpdateNowButton();
        if (m_COShop.UpgradeQuadActiveMaterial != m_bQuadBlinkOn)
        {
            SetUpgradingQuads(m_COShop.UpgradeQuadActiveMaterial);
        }
    }

    private void SetLooks(Color coName, Material coBackground, Material coStar, Color coPrice, Color coLabel)
    {
        _TextName.color = coName;
        _Background.material = coBackground;
        _Star.material = coStar;
        _TextPrice.color = coPrice;
        _TextUpgrade.color = coLabel;
    }

    /// <summary>
    /// Quad i stands for level i + 1: lit up to the level (the last one as just added when it
    /// just completed), the ones in production blinking, all in the max look when full and in the
    /// equip look when not owned.
    /// </summary>
    private void SetQuads(bool bJustCompleted)
    {
        for (int i = 0; i < _Quads.Length; ++i)
        {
            Material coMaterial;
            if (m_nLevel < 0)
            {
                coMaterial = m_COShop.GetMaterialQuadEquip(_UpgradeName);
            }
            else if (m_nLevel >= m_nMaxLevel)
            {
                coMaterial = m_COShop.GetMaterialQuadMax(_UpgradeName);
            }
            else if (i < m_nLevel)
            {
                coMaterial = bJustCompleted && i == m_nLevel - 1 ? m_COShop.GetMaterialQuadAdded(_UpgradeName) : m_COShop.GetMaterialQuadActive(_UpgradeName, i);
            }
            else
            {
                coMaterial = m_COShop.GetMaterialQuadNotActive(_UpgradeName);
            }
            _Quads[i].material = coMaterial;
        }
        SetUpgradingQuads(m_COShop.UpgradeQuadActiveMaterial);
    }

    /// <summary>
    /// Shows the quads in production in the upgrading look (bOn) or the not-active one.
    /// </summary>
    private void SetUpgradingQuads(bool bOn)
    {
        m_bQuadBlinkOn = bOn;
        if (m_nLevel < 0 || m_nLevel >= m_nMaxLevel)
        {
            return;
        }
        Material coMaterial = bOn ? m_COShop.GetMaterialQuadUpgrading(_UpgradeName) : m_COShop.GetMaterialQuadNotActive(_UpgradeName);
        for (int i = m_nLevel; i < m_nLevel + m_nNumUpgrading && i < _Quads.Length; ++i)
        {
            _Quads[i].material = coMaterial;
        }
    }

    private void UpdateNowButton()
    {
        int nCost = UpgradeManager.singleton.GetCostUpgradeNow(_UpgradeName);
        _TextPriceNow.text = nCost.ToString();
        _TextTimeLeft.text = UpgradeManager.singleton.GetTextProductionTimeLeft(_UpgradeName);
        _BtnPlusNow.Enabled = m_nNumStars >= nCost;
    }
}
