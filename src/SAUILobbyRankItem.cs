using UnityEngine;

/// <summary>
/// Global ranking row: each property only writes its value into a widget, and nothing is kept. The
/// me marker shows when uid equals SAWeb.UID, and the grade sprite follows the winning points,
/// which are capped at 99999 for both display and grade lookup.
/// </summary>
public class SAUILobbyRankItem : GUIBase
{
    #region UI Properties
    public GameObject goMeMarker;

    public UILabel uiLabelRank;
    public UILabel uiLabelWinPoint;
    public UILabel uiLabelNickname;
    public UILabel uiLabelLevel;

    public UISprite uiSpriteArrow;
    public UISprite uiSpriteGrade;
    #endregion
    #region Public Property
    public bool isUpturn
    {
        set
        {
            uiSpriteArrow.gameObject.SetActive(value);
        }
    }

    public string uid
    {
        set
        {
            goMeMarker.SetActive(value == SAWeb.UID);
        }
    }

    public string nickname
    {
        set
        {
            uiLabelNickname.text = value;
        }
    }

    public int level
    {
        set
        {
            // Shown with a prefix, for example 12 becomes "Lv.12".
            uiLabelLevel.text = "Lv." + value.ToString();
        }
    }

    public int rank
    {
        set
        {
            // The object name is the rank padded to three digits, for example 5 becomes "005",
            // while the label shows the plain "5".
            name = value.ToString("000");
            uiLabelRank.text = value.ToString();
        }
    }

    public int currWinPoint
    {
        set
        {
            int iWinPoint = Mathf.Min(value, 99999);
            uiLabelWinPoint.text = iWinPoint.ToString();

            int iGradeLevel = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(iWinPoint);
            SACSVArenaGrade.S_Data dataGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(iGradeLevel);

            uiSpriteGrade.spriteName = dataGrade.icon.value;
        }
    }

    /// <summary>
    /// Writing this property changes nothing; the row's arrow comes from isUpturn, which the rank
    /// popup works out from prev and curr points.
    /// </summary>
    public int prevWinPoint
    {
        set
        {
        }
    }
    #endregion
}
