using UnityEngine;

public class SAObjectCannon : SAObject
{
    /// <summary>
    /// Total is a count, not a motion; the motion setter ignores it.
    /// </summary>
    public enum E_MOTION
    {
        Ready,
        Fire,
        Default,

        Total,
    }//E_MOTION

    /// <summary>
    /// Animator state tag marking the idle state, checked by isIdleState.
    /// </summary>
    public const string ANI_STR_DEFAULT = "Default";

    // 준비.
    public static int ANI_ID_READY = Animator.StringToHash("Ready");
    // 발사.
    public static int ANI_ID_FIRE = Animator.StringToHash("Fire");

    /// <summary> 준비 좌표. </summary>
    public Transform tmReadyPos;
    /// <summary> 발사 좌표. </summary>
    public Transform tmFirePos;
    /// <summary> 뚜껑. </summary>
    public GameObject goCap;

    /// <summary> 모션 설정. </summary>
	public E_MOTION motion
    {
        set
        {
            if (null == animator)
            {
                return;
            }//if

            switch (value)
            {
                case E_MOTION.Ready:
                    {
                        // Ready is a held bool, so the cannon stays readied until Fire or Default
                        // clears it.
                        animator.SetBool(ANI_ID_READY, true);
                        break;
                    }//case

                case E_MOTION.Fire:
                    {
                        // Clears Ready before triggering Fire so the animator does not return to
                        // ready after firing.
                        animator.SetBool(ANI_ID_READY, false);
                        animator.SetTrigger(ANI_ID_FIRE);
                        break;
                    }//case

                case E_MOTION.Default:
                    {
                        animator.SetBool(ANI_ID_READY, false);
                        break;
                    }//case
            }//switch
        }//set
    }//motion

    /// <summary> 뚜껑 보이기 설정. </summary>
    public bool visibleCap
    {
        set
        {
            // goCap must be assigned; there is no null check.
            goCap.SetActive(value);
        }//set
    }//visibleCap
    /// <summary> 평상 상태. </summary>
    public bool isIdleState
    {
        get
        {
            if (null != animator)
            {
                // Reads layer 0 only; during a transition this is the source state.
                if (animator.GetCurrentAnimatorStateInfo(0).IsTag(ANI_STR_DEFAULT))
                {
                    return true;
                }//if
            }//if

            return false;
        }//get
    }//isIdleState
}//class SAObjectCannon
