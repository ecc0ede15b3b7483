/// <summary>
/// Extends the card with piece progress. Each override first fetches the next-level row's required
/// piece count and the user's piece amount, then runs the base update. Its return value chooses
/// between two displays: a MAX display with a full bar and no level-up marker, or an amount /
/// required display whose bar is the ratio and whose level-up marker appears once the amount
/// reaches the requirement. The new marker comes from a notice count for characters and a new-item
/// flag for costumes, and weapons never show it.
/// </summary>
public class SAUICardItemPiece : SAUICardItem
{
    // inspector
    public UnityEngine.GameObject   goNew;
    public UnityEngine.GameObject   goLevelUp;
    public UILabel                  uiLabelPieceAmout;
    public UILabel                  uiLabelNewCount;
    public UIProgressBar            uiProgressBarAmount;

    protected override bool _UpdateInfoChar()
    {
        // The row for the level returned with argument 1 supplies the piece count required below.
        var iNextLevel = GSingletonMono<SAUserManager>.Inst.GetCharLevel(m_stCSVChar.id.value, 1);
        SACSVCharacterLevel.S_Data stCSVCharLevel = GSingleton<SACSVManager>.Inst.characterLevel.GetData(m_stCSVChar.id.value, iNextLevel);

        var iPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(m_stCSVChar.id.value);
        // The count is shown as text and also turns on goNew when above zero.
        var newCount = GSingletonMono<SAItemCountManager>.Inst.GetCostumeNoticeCount(m_stCSVChar.id.value);
        uiLabelNewCount.text = newCount.ToString();
        goNew.SetActive(newCount > 0);

        // The base call sets the level label, grey state and hasItem, and reports whether the max
        // is reached.
        if (base._UpdateInfoChar())
        {
            uiLabelPieceAmout.text = string.Format("{0} / MAX", iPieceAmount);
            uiProgressBarAmount.value = 1f;
            goLevelUp.SetActive(false);

            return true;
        }
        else
        {
            uiLabelPieceAmout.text = string.Format("{0} / {1}", iPieceAmount, stCSVCharLevel.pieceAmount.value);
            // Example: 6 pieces of 10 required gives 0.6 and the label 6 / 10; 12 of 10 gives 1.2
            // and shows the level-up marker.
            uiProgressBarAmount.value = (float)iPieceAmount / (float)stCSVCharLevel.pieceAmount.value;

            if (iPieceAmount >= stCSVCharLevel.pieceAmount.value)
            {
                goLevelUp.SetActive(true);
            }
            else
            {
                goLevelUp.SetActive(false);
            }
        }

        return false;
    }

    protected override bool _UpdateInfoCostume()
    {
        // This row's pieceAmount is the requirement compared below.
        var iNextLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_stCSVCostume.id.value, 0);
        SACSVCostumeLevel.S_Data stCSVCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(m_stCSVCostume.id.value, iNextLevel);

        var iPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(m_stCSVCostume.id.value);

        // The new marker follows the user's new-item flag for this costume.
        goNew.SetActive(GSingletonMono<SAUserManager>.Inst.IsCostumeNewItem(m_stCSVCostume.id.value));

        if (base._UpdateInfoCostume())
        {
            uiLabelPieceAmout.text = string.Format("{0} / MAX", iPieceAmount);
            uiProgressBarAmount.value = 1f;
            goLevelUp.SetActive(false);

            return true;
        }
        else
        {
            uiLabelPieceAmout.text = string.Format("{0} / {1}", iPieceAmount, stCSVCostumeLevel.pieceAmount.value);
            uiProgressBarAmount.value = (float)iPieceAmount / (float)stCSVCostumeLevel.pieceAmount.value;

            if (iPieceAmount >= stCSVCostumeLevel.pieceAmount.value)
            {
                goLevelUp.SetActive(true);
            }
            else
            {
                goLevelUp.SetActive(false);
            }
        }

        return false;
    }

    protected override bool _UpdateInfoWeapon()
    {
        var iNextLevel = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_stCSVWeapon.id.value, 1);
        SACSVWeaponLevel.S_Data stCSVWeaponLevel = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(m_stCSVWeapon.id.value, iNextLevel);

        var iPieceAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(m_stCSVWeapon.id.value);
        // Weapons always hide the new marker.
        goNew.SetActive(false);

        if (base._UpdateInfoWeapon())
        {
            uiLabelPieceAmout.text = string.Format("{0} / MAX", iPieceAmount);
            uiProgressBarAmount.value = 1f;
            goLevelUp.SetActive(false);

            return true;
        }
        else
        {
            uiLabelPieceAmout.text = string.Format("{0} / {1}", iPieceAmount, stCSVWeaponLevel.pieceAmount.value);
            uiProgressBarAmount.value = (float)iPieceAmount / (float)stCSVWeaponLevel.pieceAmount.value;

            if (iPieceAmount >= stCSVWeaponLevel.pieceAmount.value)
            {
                goLevelUp.SetActive(true);
            }
            else
            {
                goLevelUp.SetActive(false);
            }
        }

        return false;
    }
}
