/*
 * Tracks the player's current daily quest, with its values held in GCryptValue wrappers, and
 * reports progress to the UI. Setting id loads the quest's CSV row. UpdateAmount receives gameplay
 * events and filters them by target type, target or mode, and map type. It then either flags a
 * pending server update through isReq or advances progress locally, clamped to the target count.
 * Increases accumulate in progressNotice, and Update calls Notice each frame to show the progress
 * popup and decide whether the reward becomes claimable. Change and More reset progress for a new
 * quest, and resetUTC computes the next daily reset.
 */
using UnityEngine;

using NetBase;

public class SAQuestManager : GSingletonMono<SAQuestManager>
{
    // sync quest id. 0 is clear
    private GCryptValue<int> m_cvID;
    // sync target id
    private GCryptValue<int> m_cvTargetID;
    // sync progress id
    private GCryptValue<int> m_cvProgress;
    // no sync show progress
    private GCryptValue<int> m_cvProgressNotice;
    // sync receive count
    private GCryptValue<int> m_cvRecv;
    // sync recv total count
    private GCryptValue<int> m_cvRecvCount;
    private GCryptValue<bool> m_cvEnableChange;
    private GCryptValue<bool> m_cvEnableReward;
    // reset time
    private System.DateTime m_dtReward = new System.DateTime();
    // csv data
    private SACSVQuest.S_Data m_stCSV;

    public bool isReq { get; set; }
    public int id
    {
        get { return m_cvID.value; }
        set
        {
            // Only a real change resets isReq and reloads data. Setting 0 keeps the previous CSV
            // row, but targetCount returns 0 while id is 0.
            if (m_cvID.value != value)
            {
                m_cvID.value = value;
                this.isReq = false;
                if (0 != value)
                {
                    m_stCSV = GSingleton<SACSVManager>.Inst.quest.GetData(value);
                }
            }
        }
    }
    public int targetID
    {
        get { return m_cvTargetID.value; }
        set { m_cvTargetID.value = value; }
    }
    public int progress
    {
        get { return m_cvProgress.value; }
        set { m_cvProgress.value = value; }
    }
    public int progressNotice
    {
        get { return m_cvProgressNotice.value; }
        set { m_cvProgressNotice.value = value; }
    }
    public int recv
    {
        get { return m_cvRecv.value; }
        set { m_cvRecv.value = value; }
    }
    public int recvCount
    {
        get { return m_cvRecvCount.value; }
        set { m_cvRecvCount.value = value; }
    }
    public bool enableChange
    {
        get { return m_cvEnableChange.value; }
        set { m_cvEnableChange.value = value; }
    }
    public bool enableReward
    {
        get { return m_cvEnableReward.value; }
        set
        {
            m_cvEnableReward.value = value;
            // The lobby menu's handler is attached only the first time this setter runs while
            // callbackChanged is null.
            if (null == m_cvEnableReward.callbackChanged)
            {
                m_cvEnableReward.callbackChanged = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().OnUpdateQuestReward;
            }
        }
    }
    public bool enableMore
    {
        get
        {
            // Example: with a configured maximum of 3, recvCount 2 gives true and recvCount 3
            // gives false.
            if (GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_QUEST_MAX_RECV) > this.recvCount)
            {
                return true;
            }
            return false;
        }
    }
    public SACSVQuest.S_Data csv { get { return m_stCSV; } }
    public System.DateTime resetUTC
    {
        get
        {
            System.DateTime dtNow = GDateTime.Now.ToUniversalTime();
            // The config hour minus 9 is wrapped into the same day. Example: 4 becomes -5, then
            // 19. A result of 24 or more makes the DateTime constructor throw.
            int boxReset = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET) - 9;
            int minute = 0;
            int second = 0;
            if (0 > boxReset) boxReset += 24;

            System.DateTime dtReward = new System.DateTime(dtNow.Year, dtNow.Month, dtNow.Day, boxReset, minute, second);
            // If today's reset hour has already passed, the reset moves to tomorrow. Example: at
            // 20:00 with a 19:00 reset, it returns tomorrow at 19:00.
            if (dtNow >= dtReward) dtReward = dtReward.AddDays(1);
            return dtReward;
        }
    }
    public float leftRestTime { get { return (float)(this.resetUTC - GDateTime.Now.ToUniversalTime()).TotalSeconds; } }
    public int targetCount
    {
        get
        {
            if (0 == id) return 0;
            // Rank quests take their goal from the second targetCount entry. SetText shows the
            // first entry alongside it.
            if (m_stCSV.targetType.value == SACSVQuest.E_TARGET_TYPE.Rank)
            {
                return m_stCSV.targetCount[1].value;
            }
            return m_stCSV.targetCount[0].value;
        }
    }

    private void Update()
    {
        // While either popup is open, the notice is deferred rather than dropped, because
        // progressNotice keeps accumulating.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow || GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().isShow)
        {
            return;
        }

        this.Notice();
    }

    public void UpdateProgress(int progress)
    {
        if (progress == this.progress)
        {
            return;
        }
        // Takes an absolute progress value and adds only the difference to the notice. Example:
        // moving from 3 to 5 adds 2. A decrease lowers progressNotice, and Notice ignores it until
        // the total is positive again.
        this.progressNotice += progress - this.progress;
        this.progress = progress;
    }

    public void UpdateAmount(SACSVQuest.E_TARGET_TYPE type, int targetId = 0, int amount = 1)
    {
        if (0 == this.id)
        {
            return;
        }
        if (m_stCSV.targetType.value != type)
        {
            return;
        }

        // Skill quests count only the stored weapon or character. InGamePlay instead compares
        // targetId against the quest's target mode as an integer.
        if (type == SACSVQuest.E_TARGET_TYPE.UseWeaponSkill ||
            type == SACSVQuest.E_TARGET_TYPE.UseCharSkill)
        {
            if (this.targetID != targetId)
            {
                return;
            }
        }
        else if (type == SACSVQuest.E_TARGET_TYPE.InGamePlay)
        {
            if ((int)m_stCSV.targetMode.value != targetId)
            {
                return;
            }
        }

        if ((int)m_stCSV.targetMode.value != 0)
        {
            SACSVQuest.E_TARGET_MODE mode = SACSVQuest.E_TARGET_MODE.None;
            SACSVMap.S_Data map = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // Only Antenna and Blackout map to a quest mode. Any other map type leaves mode as
            // None.
            switch (map.type.value)
            {
                case SACSVMap.E_TYPE.Antenna: mode = SACSVQuest.E_TARGET_MODE.TeamBattle; break;
                case SACSVMap.E_TYPE.Blackout: mode = SACSVQuest.E_TARGET_MODE.BattleSchool; break;
            }
            if (mode != m_stCSV.targetMode.value)
            {
                return;
            }
        }
        if (this.targetCount > this.progress)
        {
            // With a web server configured, progress is not changed here. Only isReq is set and
            // the server's value arrives later through UpdateProgress.
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                // wait update
                isReq = true;
                return;
            }
            int previous = this.progress;
            this.progress += amount;
            // Example: target 10, progress 9 and amount 3 give 12, clamped to 10, so the notice
            // grows by 1.
            this.progress = Mathf.Min(this.progress, this.targetCount);
            this.progressNotice += this.progress - previous;
        }
    }

    public void Change(int id, int targetID)
    {
        this.id = id;
        this.targetID = targetID;

        this.progress = 0;
        this.progressNotice = 0;
        // Change keeps recv but clears enableChange. More below clears recv and keeps
        // enableChange.
        this.enableChange = false;
        this.enableReward = false;
    }

    public void More(int id, int targetID)
    {
        this.id = id;
        this.targetID = targetID;

        this.progress = 0;
        this.progressNotice = 0;
        this.recv = 0;
        this.enableReward = false;
    }

    public void SetText(UILabel uiLabelText)
    {
        switch (m_stCSV.targetType.value)
        {
            case SACSVQuest.E_TARGET_TYPE.UseWeaponSkill:
                {
                    SACSVWeapon.S_Data weapon = GSingleton<SACSVManager>.Inst.weapon.GetData(this.targetID);
                    uiLabelText.text = string.Format(Localization.Get(m_stCSV.textID.value), Localization.Get(weapon.name.value), GSingletonMono<SAQuestManager>.Inst.targetCount);
                    break;
                }
            case SACSVQuest.E_TARGET_TYPE.UseCharSkill:
                {
                    SACSVCharacter.S_Data character = GSingleton<SACSVManager>.Inst.character.GetData(this.targetID);
                    uiLabelText.text = string.Format(Localization.Get(m_stCSV.textID.value), Localization.Get(character.name.value), GSingletonMono<SAQuestManager>.Inst.targetCount);
                    break;
                }
            case SACSVQuest.E_TARGET_TYPE.Rank:
                {
                    uiLabelText.text = string.Format(Localization.Get(m_stCSV.textID.value), m_stCSV.targetCount[0].value, GSingletonMono<SAQuestManager>.Inst.targetCount);
                    break;
                }
            default:
                {
                    uiLabelText.text = string.Format(Localization.Get(m_stCSV.textID.value), GSingletonMono<SAQuestManager>.Inst.targetCount);
                    break;
                }
        }
    }

    public void Notice()
    {
        if (0 < this.progressNotice)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIQuestProgress>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            this.progressNotice = 0;
            if (0 == this.recv)
            {
                // The reward flag is recomputed only while recv is 0. Once the reward has been
                // received, it is left alone.
                this.enableReward = this.targetCount <= this.progress;
            }
        }
    }
}
