/*
 * Declares message types for chat, channel moves, party invites and membership, matchmaking, team
 * placement, in-game setup and results, and mail and friend notices. Most messages follow the
 * NetBase pattern of an outer class with a nested Req and Ack derived from NetBase.ReqBase and
 * NetBase.AckBase, so a Req's URL is its outer class name, such as "PartyCreate". WebSocketPacket
 * pairs an action string with a string body. ChannelMsgRecv is a standalone chat payload outside
 * the Req/Ack bases. Many Ack types echo the fields of their Req, such as ReqUid, Members or
 * GameId.
 */
using System;

namespace WS
{
    /// <summary>
    /// Derives from neither base class. Action and Body are both strings, so any structured message
    /// has to be converted to text for Body and read back by whatever code handles the Action.
    /// </summary>
    [Serializable]
    public class WebSocketPacket
    {
        public string Action;
        public string Body;
    }

    /// <summary>
    /// 웹소켓 로그인
    /// </summary>
    [Serializable]
    public class SocketLogin
    {
        /// <summary>
        /// No constructor is declared, so the implicit one runs ReqBase's constructor and GetURL()
        /// returns "SocketLogin". Nick, MacAddr and OS are left for the caller to set.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string Nick;         //테스트 닉네임
            public string MacAddr;      //맥 어드레스(기기 주소값)
            public int OS;              //OS 0, 안드로이드 1, IOS
        }

        /// <summary>
        /// Same field name and type as ChannelMove.Req.Idx.
        /// </summary>
        public class Ack : NetBase.AckBase
        {
            public int Idx;
        }
    }

    /// <summary>
    /// 채팅 메시지
    /// </summary>
    [Serializable]
    public class SendMessage
    {
        /// <summary>
        /// Only a Req is declared for this message; there is no matching Ack type.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string Nick;         //닉네임
            public string Msg;          //메세지
        }
    }

    /// <summary>
    /// 웹소켓 채팅
    /// </summary>
    [Serializable]
    public class ChannelMsgRecv
    {
        /// <summary>
        /// A plain payload outside the Req/Ack bases, so it has no Err and no URL. One shape covers
        /// every Type value, and fields a given type does not use keep their default values.
        /// </summary>
        public string Uid;
        public string TargetUid;        //귓말형식 head
        public string Nick;             //노티시에 Name으로 넣어주기
        public int Type;                //0:기본채팅, 1:알림채팅, 2:결과차트, 3:귓속말
        public string Msg;
        //아이템 획득(알림 채팅)
        public int ItemType;
        public int Id;
        public int Amount;
    }

    //채널이동
    [Serializable]
    public class ChannelMove
    {
        public class Req : NetBase.ReqBase
        {
            public int Idx;
        }

        public class Ack : NetBase.AckBase
        {
        }
    }

    //핑
    [Serializable]
    public class HeartBeat
    {
        /// <summary>
        /// Both types are empty. This type is distinct from NetBase.HeartBeat2, which returns event
        /// data.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
        }

        public class Ack : NetBase.AckBase
        {
        }
    }

    /// <summary>
    /// createparty
    /// </summary>
    [Serializable]
    public class PartyCreate
    {
        public class Req : NetBase.ReqBase
        {
            public string[] Members;
        }

        public class Ack : NetBase.AckBase
        {
            public string PartyKey;
        }
    }
    /// <summary>
    /// 1:5 파티 초대
    /// </summary>
    [Serializable]
    public class PartyInvite
    {
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
            public int MapId; //ch0101(1, 2, 3)
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
            public int MapId;
        }
    }
    /// <summary>
    /// 1:1 파티 초대
    /// </summary>
    [Serializable]
    public class PartyInviteRequest
    {
        /// <summary>
        /// Has exactly the same fields as PartyInvite, so only the outer class name, and thus the
        /// URL, tells the two apart.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
            public int MapId;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
            public int MapId;
        }
    }

    /// <summary>
    /// 1:1 파티초대 노티 (수락,거절)
    /// </summary>
    [Serializable]
    public class PartyInviteAccept
    {
        /// <summary>
        /// Req and Ack hold the same single ReqUid. PartyInviteAcceptNotify, PartyInviteReject,
        /// PartyInviteRejectRequest, PartyOutNotify and PartyKickOutNotify share this exact shape,
        /// so the URL taken from the outer class name is what distinguishes them.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }
    /// <summary>
    /// 수락 완료시 노티
    /// </summary>
    [Serializable]
    public class PartyInviteAcceptNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }
    /// <summary>
    /// 1:1 파티초대 거절
    /// </summary>
    [Serializable]
    public class PartyInviteReject
    {
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }
    /// <summary>
    /// 1:1 파티초대 거절(거절 당한 사람에게 호출)
    /// </summary>
    [Serializable]
    public class PartyInviteRejectRequest
    {
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }

    /// <summary>
    /// 1:5 파티 1:1 파티원 나가기
    /// </summary>
    [Serializable]
    public class PartyOut
    {
        /// <summary>
        /// The Req sends a member list, while the Ack carries only the AckBase fields.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string[] Members;
        }

        public class Ack : NetBase.AckBase
        {
        }
    }

    /// <summary>
    /// 파티 1:5 파티 1:1 파괴
    /// </summary>
    [Serializable]
    public class PartyOutNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }
    /// <summary>
    /// 변경된 파티원 밀어주기
    /// </summary>
    [Serializable]
    public class PartyDataNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string[] Members;
        }

        public class Ack : NetBase.AckBase
        {
            public string[] Members;
        }
    }

    /// <summary>
    /// 파티원 강퇴
    /// </summary>
    [Serializable]
    public class PartyKickOut
    {
        /// <summary>
        /// The Req sends both a ReqUid and a member list, but the Ack echoes only ReqUid.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
            public string[] Members;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }

    /// <summary>
    /// 파티원 강퇴 노티
    /// </summary>
    [Serializable]
    public class PartyKickOutNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string ReqUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string ReqUid;
        }
    }

    /// <summary>
    /// 게임 매칭
    /// </summary>
    [Serializable]
    public class GameMatch
    {
        /// <summary>
        /// Count is sent separately from Uids. Nothing in these types keeps it equal to
        /// Uids.Length.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public int MapId;
            public string[] Uids;
            public int Count;
        }

        public class Ack : NetBase.AckBase
        {
            public string GameId;
        }
    }
    /// <summary>
    /// The same GameId string appears on both sides, and it has the same type as
    /// GameMatch.Ack.GameId.
    /// </summary>
    [Serializable]
    public class GameMatchNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string GameId;
        }

        public class Ack : NetBase.AckBase
        {
            public string GameId;
        }
    }
    /// <summary>
    /// 게임 닫기
    /// </summary>
    public class GameCloseNotify
    {
        public class Req : NetBase.ReqBase
        {
        }

        public class Ack : NetBase.AckBase
        {
        }
    }

    /// <summary>
    /// 팀배치 묶음
    /// </summary>
    [Serializable]
    public class TeamNotify
    {
        /// <summary>
        /// Two separate uid arrays, one per team. The Ack echoes both.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string[] BlueTeam;
            public string[] RedTeam;
        }

        public class Ack : NetBase.AckBase
        {
            public string[] BlueTeam;
            public string[] RedTeam;
        }
    }

    /// <summary>
    /// 팀배치 완료 (게임 세팅 시작)
    /// </summary>
    [Serializable]
    public class TeamLineUp
    {
        public class Req : NetBase.ReqBase
        {
            public string GameId;
        }

        public class Ack : NetBase.AckBase
        {
        }
    }

    /// <summary>
    /// 인게임 결과 보상 요청
    /// </summary>
    [Serializable]
    public class InGameResult
    {
        public class Req : NetBase.ReqBase
        {
        }

        /// <summary>
        /// Matches NetBase.InGameReward field for field (Box, Slot, WinPoint, DailyBoxCnt, Gold)
        /// but is a separate type, so a value of one cannot be assigned to the other.
        /// </summary>
        public class Ack : NetBase.AckBase
        {
            public NetBase.BoxInven Box;     //셋팅 레벨에 따른 상자
            public int Slot;                 //셋팅 레벨에 따른 상자 슬롯
            public int WinPoint;             //승리시 순위점수
            public int DailyBoxCnt;          //승리시 일일 상자 획득
            public int Gold;                 //패배시 골드보상
        }
    }

    /// <summary>
    /// 인게임 최종 설정, 전투시작 부터 사용
    /// </summary>
    [Serializable]
    public class InGameSetting
    {
        /// <summary>
        /// Each selected item is sent as an id and level pair of ints, tied to a game through
        /// GameId.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string GameId;
            public int CharId;
            public int CharLv;
            public int WeaponId;
            public int WeaponLv;
            public int CostumeId;
            public int CostumeLv;
        }

        public class Ack : NetBase.AckBase
        {
        }
    }

    /// <summary>
    /// 메일 보내짐 노티
    /// </summary>
    [Serializable]
    public class MailNotify
    {
        public class Req : NetBase.ReqBase
        {
            public NetBase.Mail Mail;
        }

        public class Ack : NetBase.AckBase
        {
            /// <summary>
            /// MailIdx is a string alongside the Mail. NetBase.Mail itself has only an int Id,
            /// while MailList keys its mails by string.
            /// </summary>
            public string MailIdx;
            public NetBase.Mail Mail;
        }
    }

    /// <summary>
    /// 친구 요청 노티
    /// </summary>
    [Serializable]
    public class FriendRequestNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string FriendUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string FriendUid;
            public string Nick;     // 요청한 사람 (FriendList 의 AckList 와 같이)
            public string Tm;       // 요청 시각: 받은 요청은 이때부터 FRIEND_RECV_DURATION 동안 유효
        }
    }

    /// <summary>
    /// 친구 수락 노티
    /// </summary>
    [Serializable]
    public class FriendAllowNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string FriendUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string FriendUid;
        }
    }

    /// <summary>
    /// 친구 취소 노티
    /// </summary>
    [Serializable]
    public class FriendDeleteNotify
    {
        public class Req : NetBase.ReqBase
        {
            public string FriendUid;
        }

        public class Ack : NetBase.AckBase
        {
            public string FriendUid;
        }
    }

    /// <summary>
    /// 귓속말
    /// </summary>
    [Serializable]
    public class WhisperMessage
    {
        /// <summary>
        /// Sends both a nickname and a uid for the target. The Ack echoes all three fields.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
            public string TargetNick;
            public string TargetUid;
            public string Msg;
        }

        public class Ack : NetBase.AckBase
        {
            public string TargetNick;
            public string TargetUid;
            public string Msg;
        }
    }

    /// <summary>
    /// 일일 미션 리셋
    /// </summary>
    [Serializable]
    public class DailyReset
    {
        /// <summary>
        /// Inside namespace WS, the name DailyReset refers to this class, not to the
        /// NetBase.DailyReset model that HeartBeat2.Ack uses.
        /// </summary>
        public class Req : NetBase.ReqBase
        {
        }

        public class Ack : NetBase.AckBase
        {
            /// <summary>
            /// Uses full System.Collections.Generic names because this file imports only System.
            /// </summary>
            public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> Goods;
        }
    }
}
