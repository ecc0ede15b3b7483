using UnityEngine;

/// <summary>
/// Friend ranking row built on the shared friend item, adding a rank label and a marker for the
/// local player's own row, whose uid equals SAWeb.UID.
/// </summary>
public class SAUILobbyRankFriendItem : SAUIFriendItemBase
{
    #region UI Properties
    public UILabel uiLabelRank;
    public GameObject goMeMarker;
    #endregion
    #region Public Property
    public override SAFriendManager.S_Data data
    {
        set
        {
            base.data = value;

            // The marker is updated only for non-null data, so null data leaves it as it was.
            if (null != base.data)
            {
                goMeMarker.SetActive(base.data.uid == SAWeb.UID);
            }
        }
    }

    public int rank
    {
        set
        {
            uiLabelRank.text = value.ToString();
            // Three-digit zero-padded object name, for example 7 becomes "007" and 42 becomes
            // "042".
            name = value.ToString("000");
        }
    }

    public int winPoint
    {
        set
        {

            // Values above 99999 show as 99999, and that capped value also selects the grade icon.
            int iWinPoint = Mathf.Min(value, 99999);
            uiLabelWinPoint.text = iWinPoint.ToString();

            int iGradeLevel = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(iWinPoint);
            SACSVArenaGrade.S_Data dataGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(iGradeLevel);

            uiSpriteGrade.spriteName = dataGrade.icon.value;
        }
    }
    #endregion
}
