using System;
using System.Collections.Generic;
using UnityEngine;
using ZeroFormatter;

namespace NetBase
{
    [Serializable]
    public class Inven
    {
        public int Lv;
        public int Cnt;
    }

    [Serializable]
    public class UserData
    {
        public string Nick;              //게임 닉 (팝업 팀)
        public long Exp;                 //경험치 (계정경험치)
        public long Gold;                //골드
        public long Cash;                //캐쉬
        public List<int> BattleRecord;   //전투기록 [0:승리, 1:패배, 2:무승부] 
        public int WP;                   //순위점수

        public int BoxGroup;             //현재 상자 그룹
        public int BoxTurn;              //현재 상자의 턴
        public Dictionary<string, Inven> IChar;     //인벤 (캐릭터)
        public Dictionary<string, Inven> ICostume;  //인벤 (코스튬) 
        public Dictionary<string, Inven> IWeapon;   //인벤 (무기)
        public string DayBoxTm;          //하루에 한 번씩 오픈할 수 있는 상자 타이머 시간
        public int DayBoxCnt;            //하루에 한 번씩 오픈할 수 있는 횟수
        public List<BoxInven> Boxs;      //보유 상자들

        public string TmAcc;             //접속 타임
        public string TmCreate;          //생성 타임
        public int FDel;                 //계정 삭제

        //임시 구매 상품(적용되면 서버에서 리스트 제거)
        public Dictionary<int, List<int>> Goods;

        public BoxRewards AbortReward;    //게임 이탈시 보상
        public int BlackOutRewardLimit;   //블랙 아웃 보상획득 제한
        public int TeamBattleRewardLimit; //팀매치 보상획득 제한
        public float AverageRank;        //평균 순위 (0 ~ 4, 4는 개수 합)

        //튜토리얼 진행사항 저장!
        public List<int> TutorialStep;
                
        //일일 미션
        public DailyQuest DailyQuest;

        //출석 체크
        public S_Attend attend;

        //이벤트
        public List<Event> Event;
        public int MaxWP;
        public int ADLimit; //관전 광고 횟수 제한
        //인앱 상품 구매 여부
        //벧팩 1, 2, 3, 4 혜택 다르게 수령하기
        //누적 단일 구매 상품(1:벧팩 1, 2:벧팩 2, 3:벧팩 3, 4:성장팩, 5:VIP멤버십, 6:스타팩, 7:스타팩, 8:초보자팩)
        public Dictionary<int, List<int>> PackageBuy; 
    }

    [Serializable]
    public class BoxInven
    {
        public int Arena;
        public int Grade;
        public int IsUse;
        public string Tm;
    }

    [Serializable]
    public class Reward
    {
        public int Id;
        public int Amount;
    }

    [Serializable]
    public class BoxRewards
    {
        public int Grade;
        public int Type; //reward, box
        public int Gold;
        public int Cash;
        public SelectReward Chars;
        public SelectReward Costumes;
        public SelectReward Weapons;
    }

    [Serializable]
    public class SelectReward
    {
        public int[] Id;
        public int[] Cnt;
        public int Recv;
    }

    [Serializable]
    public class Item
    {
        public int Type;
        public int Id;
        public int Amount;
    }

    [Serializable]
    public class Mail
    {
        public int Id;
        public Item Item;
        public string Tm;
    }

    [Serializable]
    public class Rewards
    {
        public int Gold;
        public int Cash;
        public Dictionary<string, Item> Chars;
        public Dictionary<string, Item> Weapons;
        public Dictionary<string, Item> Costumes;
    }

    [Serializable]
    public class ReqFriend
    {
        public string Uid;
        public string Nick;
        public string Tm;
    }

    [Serializable]
    public class UserSummaryData
    {
        public string Uid;
        public string Nick;
        public int WP;
        public string TmAcc;
        public int Exp;
    }

    [Serializable]
    public class WPRank
    {
        public int Rank;
        public int Score;
        public string Uid;
        public string Nick;
        public int Lv;
    }

    //게임 일반 결과
    [Serializable]
    public class InGameReward
    {
        public BoxInven Box; //노멀 게임 클리어시 상자 보상(공용)
        public int Slot;     //노멀 게임 클리어시 상자 보상 슬롯
        public int WinPoint; //승리시 순위 상승
        public int DailyBoxCnt; //승리시 일일 상자 획득 가능 횟수
        public int Gold;     //패배시 골드보상
    }

    //일일 리셋 데이터
    [Serializable]
    public class DailyReset
    {
        public Dictionary<int, List<int>> Goods;
        public DailyQuest DailyQuest;
    }

    [Serializable]
    public class DailyQuest
    {
        public int Id;
        public int SId;
        public int Cnt;
        public int C;
        //-1은 전부 체크가 됬을 때!
        public int Recv;
        //하루에 보상 받을 수 있는 횟수
        public int RecvCnt;
    }

    [Serializable]
    public class S_Attend
    {
        public int Cycle;         //출첵 사이클
        public int Cnt;           //출첵 횟수
        public DateTime Tm;       //타임
    }
    [Serializable]
    public class Event
    {
        public int Group;         //그룹 W:승리시, R:라운드, C:승리시 
        public string Begin;      //시작
        public string End;        //끝
        public float Value;       //가치 0: 승리시 1.5배, 1: 일일미션 보상 1.5배
        public string Url;        //이미지 주소
    }
}
