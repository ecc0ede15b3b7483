/*
 * Shows a floating like-count change, such as +3, above a world target, colored by team and
 * animated by its child tweens. Create takes an instance from the GUIManager pool, sets its
 * anchor, team and text, and then shows it. Show restarts every child UITweener from the
 * beginning. OnEndTweenAlpha, when bound to a tween's end, hides it again.
 */
using Photon;
using UnityEngine;

public class SAUIObjectLike : GUIBase 
{
    //-------------------------------------------------------------
    // define
    //-------------------------------------------------------------


    //-------------------------------------------------------------
    // variable
    //-------------------------------------------------------------
    public UILabel uiLabelValue     = null;
    public GUIWorldToScreen uiWorldToScreen = null;
    public GameObject goRed         = null;
    public GameObject goBlue        = null;

    /// <summary>
    /// Every UITweener under this object, collected once in Awake so each Show can replay them.
    /// </summary>
    UITweener[] m_tween             = null;
    PunTeams.Team m_eTeam           = PunTeams.Team.none;


    //-------------------------------------------------------------
    // inline function
    public PunTeams.Team team
    {
        set
        {
            // Only a change of team touches the objects. Red and blue each show one of goRed and
            // goBlue, while none or any other value leaves them as they were.
            if(m_eTeam != value)
            {
                m_eTeam = value;
                switch(m_eTeam)
                {
                    case PunTeams.Team.red:
                        goRed.SetActive(true);
                        goBlue.SetActive(false);
                        break;
                    case PunTeams.Team.blue:
                        goRed.SetActive(false);
                        goBlue.SetActive(true);
                        break;
                }
            }
        }
    }


    //-------------------------------------------------------------
    // function
    public override void Awake()
    {
        base.Awake();

        m_tween = GetComponentsInChildren<UITweener>();
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if(false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }
        
        if(true == IsShow)
        {
            for(int i=0;i<m_tween.Length;++i)
            {
                // Resetting before PlayForward makes a reused instance replay from the start
                // rather than from where its last tween ended.
                m_tween[i].ResetToBeginning();
                m_tween[i].PlayForward();
            }
        }

        return true;
    }

    public void OnEndTweenAlpha()
    {
        Show(false, GUIBase.E_POPUP_TYPE.Total);
    }

    public static void Create(Transform target, PunTeams.Team team, int value, Vector3 wolrdLocalPos)
    {
        SAUIObjectLike uiLike = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectLike>(GUIBase.E_SHOW_TYPE.Default);
        uiLike.uiWorldToScreen.wolrdLocalPos = wolrdLocalPos;
        uiLike.team = team;
        uiLike.uiWorldToScreen.target = target;
        // Positive values get a leading plus, negatives already carry their minus, and zero shows
        // as 0; for example 5 gives +5 and -2 gives -2.
        uiLike.uiLabelValue.text = string.Format("{0}{1}", (0 < value ? "+" : string.Empty), value);
        uiLike.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
    }
}
