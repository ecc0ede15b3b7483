/*
 * Declares request and reply message types for the game server. Each operation is an outer class
 * that holds a nested Req, derived from ReqBase, and a nested Ack, derived from AckBase. ReqBase's
 * constructor records the name of the class that encloses the runtime type, so each Req reports
 * its outer class name as its URL: new CharLevelUp.Req(5).GetURL() returns "CharLevelUp". Acks
 * carry the Err string plus results built from model types such as BoxRewards and UserData.
 * photonauth is the exception, because its Req and Ack derive from neither base.
 */
using System;
using System.Collections.Generic;

namespace NetBase
{
    /// <summary>
    /// Shared fields for requests. A subclass must be nested inside an outer class, because the
    /// constructor reads the enclosing type's name, and a top-level subclass has no enclosing type
    /// whose Name could be read.
    /// </summary>
    [Serializable]
    public class ReqBase
    {
        public string Uid;
        public string Action;
        /// <summary>
        /// SessionKey starts as an empty string rather than null. Uid, Action and UserId stay null
        /// until the caller sets them.
        /// </summary>
        public string SessionKey;
        public string UserId;

        /// <summary>
        /// Set once by the constructor and read only through GetURL. Because it is protected, a
        /// subclass could overwrite it after the base constructor has run.
        /// </summary>
        protected string url = null;

        public ReqBase()
        {
            // GetType() gives the runtime subclass, not ReqBase, and ReflectedType of a nested
            // type is the class that encloses it, so CharLevelUp.Req yields "CharLevelUp". The
            // base constructor runs before any subclass constructor body, so the name is already
            // set when fields such as Id are assigned.
            url = this.GetType().ReflectedType.Name;
            SessionKey = string.Empty;
        }

        /// <summary>
        /// Returns the operation name captured at construction. Nothing in these types joins it to
        /// a host or a path.
        /// </summary>
        public string GetURL()
        {
            return url;
        }
    }

    /// <summary>
    /// Base for replies. Err is a plain string with no error-code type defined here, and Date stays
    /// a string rather than a parsed time value.
    /// </summary>
    [Serializable]
    public class AckBase
    {
        public string Err;
        public string Date; //서버에서만 사용 2020/04/07 15:46:17 (GMT+0900)
    }
    /// <summary>
    /// 패치 체크
    /// </summary>
    public class patch
    {
        /// <summary>
        /// Adds no fields, so only the ReqBase fields are carried and GetURL() returns "patch".
        /// </summary>
        public class Req : ReqBase
        {

        }

        public class Ack : AckBase
        {
        }
    }

    /// <summary>
    /// 포톤 서버 인증
    /// 레디스 서버에서 Req_photondata값 기준으로 값을 넣어주고 포톤에서 레디스에 접근하여 데이터 체크
    /// </summary>
    public class photonauth
    {
        /// <summary>
        /// Does not derive from ReqBase, so it has no GetURL, SessionKey or UserId, and the
        /// nested-type URL rule does not apply to it.
        /// </summary>
        public class Req
        {

        }

        /// <summary>
        /// Not an AckBase either, so it has no Err field. ResultCode is its only status value, and
        /// Data is a string-to-string map whose keys are not defined here.
        /// </summary>
        public class Ack
        {
            public int ResultCode;
            public string UserId;
            public string Nickname;        
            public Dictionary<string, string> Data;
        }
    }
    /// <summary>
    /// 계정 로그인(신규) + 정보 호출 통합 (신규,업데이트,로그인)
    /// </summary>
    [Serializable]
    public class AccountData
    {
        public class Req : ReqBase
        {

        }
        public class Ack : AckBase
        {
            /// <summary>
            /// This Uid is separate from the nested UserData, which declares no Uid field of its
            /// own.
            /// </summary>
            public string Uid;
            public UserData Account;
            public string IpAddr;           //로그인시 사용
        }
    }

    [Serializable]
    public class CharLevelUp
    {
        /// <summary>
        /// The parameterless constructor lets an instance be created before its fields are filled.
        /// Both constructors run ReqBase's constructor first, so GetURL() returns "CharLevelUp"
        /// either way.
        /// </summary>
        public class Req : ReqBase
        {
            public int Id;
            public Req() { }
            public Req(int id)
            {
                Id = id;
            }
        }

        public class Ack : AckBase
        {
            public int Level;
            public int Amount;
        }
    }

    [Serializable]
    public class WeaponLevelUp
    {
        /// <summary>
        /// Same shape as CharLevelUp. Only the outer class name, and with it the URL, differs.
        /// </summary>
        public class Req : ReqBase
        {
            public int Id;
            public Req() { }
            public Req(int id)
            {
                Id = id;
            }
        }

        public class Ack : AckBase
        {
            public int Level;
            public int Amount;
        }
    }

    [Serializable]
    public class CostumeLevelUp
    {
        /// <summary>
        /// Same shape as CharLevelUp and WeaponLevelUp. GetURL() returns "CostumeLevelUp".
        /// </summary>
        public class Req : ReqBase
        {
            public int Id;
            public Req() { }
            public Req(int id)
            {
                Id = id;
            }
        }

        public class Ack : AckBase
        {
            public int Level;
            public int Amount;
        }
    }

    [Serializable]
    public class BoxAdd
    {
        public class Req : ReqBase
        {
            public Req()
            {

            }
        }

        /// <summary>
        /// The box field is lowercase here, while TutorialStep.Ack uses Box for the same BoxInven
        /// type. A serializer that matches by field name therefore sees different keys for the two.
        /// </summary>
        public class Ack : AckBase
        {
            public BoxInven box;
            public int Slot;
        }
    }

    [Serializable]
    public class BoxUse
    {
        public class Req : ReqBase
        {
            public int Slot;
            public Req() { }
            public Req(int slot)
            {
                Slot = slot;
            }
        }

        public class Ack : AckBase
        {

        }
    }

    [Serializable]
    public class BoxOpen
    {
        public class Req : ReqBase
        {
            public int Slot;
            public Req() { }
            public Req(int slot)
            {
                Slot = slot;
            }
        }

        public class Ack : AckBase
        {
            public BoxRewards Rewards;
        }
    }

    [Serializable]
    public class BoxOpenImmediately
    {
        public class Req : ReqBase
        {
            public int Slot;
            public Req() { }
            public Req(int slot)
            {
                Slot = slot;
            }
        }

        /// <summary>
        /// Unlike BoxOpen.Ack, this ack also returns a Cash value alongside the rewards.
        /// </summary>
        public class Ack : AckBase
        {
            public int Cash;
            public BoxRewards Rewards;
        }
    }

    [Serializable]
    public class DailyBoxOpen
    {
        public class Req : ReqBase
        {
            public Req()
            {

            }
        }

        public class Ack : AckBase
        {
            public BoxRewards Rewards;
        }
    }

    [Serializable]
    public class MailList
    {
        public class Req : ReqBase
        {
            public Req() { }
        }
        public class Ack : AckBase
        {
            /// <summary>
            /// Keyed by a string index, which is the same type that MailItemGain.Req.Idx takes and
            /// that MailItemGainAll.Ack.DeleteIdx lists.
            /// </summary>
            public Dictionary<string, Mail> Mails;
        }
    }

    [Serializable]
    public class MailItemGain
    {
        public class Req : ReqBase
        {
            public string Idx;
            public Req() { }
            public Req(string idx)
            {
                Idx = idx;
            }
        }
        public class Ack : AckBase
        {
            public BoxRewards Rewards;
        }
    }

    [Serializable]
    public class MailItemGainAll
    {
        public class Req : ReqBase
        {
            public Req() { }
        }
        public class Ack : AckBase
        {
            public List<string> DeleteIdx;
            public BoxRewards Rewards;
        }
    }

    [Serializable]
    public class FriendList
    {
        public class Req : ReqBase
        {
            public Req() { }
        }

        public class Ack : AckBase
        {
            public List<string> Friends;
            /// <summary>
            /// ReqList and AckList share ReqFriend, which carries Uid, Nick and Tm. Friends and
            /// BlockList hold bare id strings only.
            /// </summary>
            public List<ReqFriend> ReqList;
            public List<ReqFriend> AckList;
            public List<string> BlockList;
        }
    }

    [Serializable]
    public class FriendRequest
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {
            public string TargetUid;
            public string Nick;
            public string Tm;
        }
    }

    [Serializable]
    public class FriendAllow
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {
            public string TargetUid;
            public string Nick;
        }
    }

    [Serializable]
    public class FriendReject
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {
        }
    }

    [Serializable]
    public class FriendDelete
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {
        }
    }

    [Serializable]
    public class FriendBlock
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {
        }
    }

    [Serializable]
    public class FriendBlockRemove
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {
        }
    }

    [Serializable]
    public class UserSummary
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        /// <summary>
        /// Returns the same UserSummaryData as UserSearch.Ack, plus the extra FBId string.
        /// </summary>
        public class Ack : AckBase
        {
            public UserSummaryData Summary;
            public string FBId;
        }
    }

    [Serializable]
    public class UserSearch
    {
        /// <summary>
        /// Looks a user up by nickname, whereas UserSummary takes a Uid.
        /// </summary>
        public class Req : ReqBase
        {
            public string TargetNick;
            public Req() { }
            public Req(string nickName)
            {
                TargetNick = nickName;
            }
        }

        public class Ack : AckBase
        {
            public UserSummaryData Summary;
        }
    }

    [Serializable]
    public class FriendRequestRemove
    {
        public class Req : ReqBase
        {
            public string TargetUid;
            public Req() { }
            public Req(string uid)
            {
                TargetUid = uid;
            }
        }

        public class Ack : AckBase
        {

        }
    }

    [Serializable]
    public class AccountLinkCode
    {
        public class Req : ReqBase
        {
            public Req() { }
        }

        public class Ack : AckBase
        {
            public string Code;
        }
    }

    [Serializable]
    public class AccountLink
    {
        public class Req : ReqBase
        {
            /// <summary>
            /// Same field name and type as AccountLinkCode.Ack.Code.
            /// </summary>
            public string Code;
            public Req() { }
            public Req(string code)
            {
                Code = code;
            }
        }

        public class Ack : AckBase
        {
        }
    }

    [Serializable]
    public class ShopBuyGoods
    {
        public class Req : ReqBase
        {
            public int Id;
            public Req() { }
            public Req(int id)
            {
                Id = id;
            }

        }

        public class Ack : AckBase
        {
            public BoxRewards Rewards;
            public int Gold;
            public int Cash;
        }
    }

    [Serializable]
    public class RewardSelect
    {
        public class Req : ReqBase
        {
            public int Type; //1:gold, 2:cash, 3:char, 4:costume, 5:weapon
            public int Id;
            public int Amount;
            public Req() { }
            /// <summary>
            /// Takes a raw int rather than E_ITEM, so no conversion happens. The listed codes 1 to
            /// 5 follow E_ITEM's numbering from Gold through Weapon, so RewardSelect.Req(3, id, 1)
            /// sends type 3, which E_ITEM numbers as Char.
            /// </summary>
            public Req(int type, int id, int amount)
            {
                Type = type;
                Id = id;
                Amount = amount;
            }
        }

        public class Ack : AckBase
        {
        }
    }
    [Serializable]
    public class DailyBoxRewardSelect
    {
        /// <summary>
        /// Same fields and constructors as RewardSelect.Req. Only the outer name, and therefore the
        /// URL, differs.
        /// </summary>
        public class Req : ReqBase
        {
            public int Type; //1:gold, 2:cash, 3:char, 4:costume, 5:weapon
            public int Id;
            public int Amount;
            public Req() { }
            public Req(int type, int id, int amount)
            {
                Type = type;
                Id = id;
                Amount = amount;
            }
        }

        public class Ack : AckBase
        {
        }
    }

    [Serializable]
    public class TutorialStep
    {
        public class Req : ReqBase
        {
            /// <summary>
            /// The field shares its outer class's name. Inside Req, the simple name TutorialStep
            /// binds to this field, so this.TutorialStep assigns the field and does not refer to
            /// the type.
            /// </summary>
            public int TutorialStep;
            public Req()
            {

            }
            public Req(int tutorialStep)
            {
                this.TutorialStep = tutorialStep;
            }
        }

        public class Ack : AckBase
        {
            public BoxInven Box;
            public int Slot;
        }
    }

    [Serializable]
    public class NickUpdate
    {
        public class Req : ReqBase
        {
            public string Nick;
            public Req() { }
            public Req(string nick)
            {
                Nick = nick;
            }
        }
        public class Ack : AckBase
        {
            public string Nick;
        }
    }

    [Serializable]
    public class WPTopRanking
    {
        public class Req : ReqBase
        {
            public Req()
            {

            }
        }

        public class Ack : AckBase
        {
            public WPRank[] PreList;
            public WPRank[] List;
        }
    }

    [Serializable]
    public class AOSInAppValid
    {
        public class Req : ReqBase
        {
            //Purchase Data
            public string Payload;
            public string PackageName;
            public string ProductId;
            public string PurchaseToken;

            /// <summary>
            /// This is the only constructor, so every instance needs all four purchase values.
            /// There is no parameterless form like the one most Req types here have.
            /// </summary>
            public Req(string payload, string packageName, string productId, string purchaseToken)
            {
                Payload = payload;
                PackageName = packageName;
                ProductId = productId;
                PurchaseToken = purchaseToken;
            }
        }

        public class Ack : AckBase
        {
            public BoxRewards Rewards;
        }
    }

    [Serializable]
    public class InAppPayload
    {
        public class Req : ReqBase
        {
            public Req()
            {

            }
        }

        public class Ack : AckBase
        {
            public string Payload;
        }
    }

    [Serializable]
    public class ADBegin
    {
        public class Req : ReqBase
        {
            public int Group;
            public int Index;
            /// <summary>
            /// Stores the enum as its underlying int: BoxOpen is 0, FreeBox is 1 and Quest is 2.
            /// For example, E_AD_GROUP.Quest with index 4 sends Group 2 and Index 4.
            /// </summary>
            public Req(E_AD_GROUP eGroup, int index)
            {
                Group = (int)eGroup;
                Index = index;
            }
        }

        public class Ack : AckBase
        {
            public string ADIndex;
        }
    }

    [Serializable]
    public class ADEnd
    {
        public class Req : ReqBase
        {
            public string ADIndex;
            /// <summary>
            /// ADIndex holds what GCrypt.AES_decrypt returns for the argument with SAWeb.AES_KEY,
            /// not the argument itself, so the conversion happens once, when the request is built.
            /// </summary>
            public Req(string index)
            {
                ADIndex = GCrypt.AES_decrypt(index, SAWeb.AES_KEY);
            }
        }

        public class Ack : AckBase
        {
            /// <summary>
            /// Group and Index come back as plain ints, matching the int fields that ADBegin.Req
            /// sends, not as E_AD_GROUP.
            /// </summary>
            public int Group;
            public int Index;
            public DailyQuest DailyQuest;
            public BoxRewards AbortReward;
        }
    }

    /// <summary>
    /// Numbering starts at 1, so 0 maps to no named member. The later members count up from there:
    /// Cash 2, Char 3, Costume 4, Weapon 5, Box 6, Package 7.
    /// </summary>
    public enum E_ITEM
    {
        Gold = 1,
        Cash,
        Char,
        Costume,
        Weapon,
        Box,
        Package,
    }

    /// <summary>
    /// Uses default numbering from 0, so Normal is 0 and Daily is 1. A zero-initialized value reads
    /// as Normal.
    /// </summary>
    public enum E_BOX_TYPE
    {
        Normal,
        Daily,
    }

    /// <summary>
    /// Uses default numbering from 0, so a zero value is BoxOpen. ADBegin.Req converts these values
    /// to ints with a cast.
    /// </summary>
    public enum E_AD_GROUP
    {
        BoxOpen,
        FreeBox,
        Quest,
    }

    /// <summary>
    /// 클라이언트 로그인 (빈 Uid면 계정 생성 필요)
    /// </summary>
    [Serializable]
    public class ClientLogin
    {
        public class Req : ReqBase
        {
            public string Ver;
            public Req() { }
            public Req(string ver)
            {
                Ver = ver;
            }
        }

        public class Ack : AckBase
        {
            public string Uid;
            /// <summary>
            /// This SessionKey is a separate field from ReqBase.SessionKey. Nothing in these types
            /// copies one into the other.
            /// </summary>
            public string SessionKey;
        }
    }

    /// <summary>
    /// 계정 생성
    /// </summary>
    [Serializable]
    public class CreateAccount
    {
        public class Req : ReqBase
        {
            public string Nick;
            public Req() { }
            public Req(string nick)
            {
                Nick = nick;
            }
        }

        public class Ack : AckBase
        {
            /// <summary>
            /// Returns the same pair of strings as ClientLogin.Ack, Uid and SessionKey.
            /// </summary>
            public string SessionKey;
            public string Uid;
        }
    }

    /// <summary>
    /// 하트비트 Event 1:게임 결과, 2:일일 초기화, 3:퀘스트 진행, 4:새 이벤트
    /// </summary>
    [Serializable]
    public class HeartBeat2
    {
        public class Req : ReqBase
        {
            public Req() { }
        }

        public class Ack : AckBase
        {
            /// <summary>
            /// Because this is an array, one reply can report several of the summary's codes at
            /// once.
            /// </summary>
            public int[] Event;
            public DailyReset DailyReset;
            public InGameReward Reward;
            public DailyQuest DailyQuest;
            /// <summary>
            /// In this type position, Event names the Event model class, not the int[] field of the
            /// same name declared above.
            /// </summary>
            public List<Event> NewEvent;
        }
    }

    /// <summary>
    /// 출석 체크
    /// </summary>
    [Serializable]
    public class Attend
    {
        public class Req : ReqBase
        {
            public Req() { }
        }

        public class Ack : AckBase
        {
            public int AttendCycle;
            public int AttendCount;
            public BoxRewards AbortReward;
        }
    }

    /// <summary>
    /// 일일 퀘스트 보상
    /// </summary>
    [Serializable]
    public class QuestComplete
    {
        public class Req : ReqBase
        {
            public Req() { }
        }

        public class Ack : AckBase
        {
            /// <summary>
            /// Uses Rewards, whose Chars, Weapons and Costumes are string-keyed Item maps. The box,
            /// mail and shop acks use BoxRewards with SelectReward arrays instead.
            /// </summary>
            public Rewards Reward;
        }
    }
}
