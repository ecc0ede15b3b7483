/*
 * ZeroFormatter-serializable records of shared room state during a match: heal items, antennas,
 * defence points, rockets, like pickups, blackout rounds and death-cam entries. Each property's
 * Index attribute fixes its slot in the binary layout. ZeroFormatter needs virtual properties and
 * a public parameterless constructor, which is why every class declares both. Time values are held
 * as int timestamps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using ZeroFormatter;

using SAData;

namespace SAData {
    [ZeroFormattable]
    public class S_HealItem {
        public S_HealItem() {}

        /// <summary>
        /// Both sides of a transfer must use the same Index numbers, because the serializer reads
        /// fields by slot, not by name.
        /// </summary>
        [Index(0)]
        public virtual int itemID { get; set; }

        [Index(1)]
        public virtual int createItemTimestamp { get; set; }
    }

    [ZeroFormattable]
    public class S_Antenna {
        public S_Antenna() {}

        [Index(0)]
        public virtual PunTeams.Team team { get; set; }

        [Index(1)]
        public virtual int createTimestamp { get; set; }

        [Index(2)]
        public virtual int destroyTimestamp { get; set; }

        [Index(3)]
        public virtual int updateTimestamp { get; set; }

        [Index(4)]
        public virtual int repairTimestamp { get; set; }

        [Index(5)]
        public virtual int hp { get; set; }
    }

    [ZeroFormattable]
    public class S_Defence {
        public S_Defence() {}

        [Index(0)]
        public virtual int index { get; set; }

        [Index(1)]
        public virtual int repairEndTimestamp { get; set; }

        [Index(2)]
        public virtual int attackTimestamp { get; set; }

        [Index(3)]
        public virtual int attackIndex { get; set; }

        [Index(4)]
        public virtual int hp { get; set; }
    }

    [ZeroFormattable]
    public class S_Rocket {
        public S_Rocket() {}

        /// <summary>
        /// Position and rotation use the serializable S_Vector3 and S_Quaternion types instead of
        /// Unity's own structs.
        /// </summary>
        [Index(0)]
        public virtual S_Vector3 pos { get; set; }

        [Index(1)]
        public virtual S_Quaternion rot { get; set; }

        [Index(2)]
        public virtual int index { get; set; }

        [Index(3)]
        public virtual int activeTimestamp { get; set; }

        [Index(4)]
        public virtual int respawnTimestamp { get; set; }

        /// <summary>
        /// 안테나
        /// </summary>
        [Index(5)]
        public virtual int targetIndex { get; set; }

        /// <summary>
        /// 발사한 사람 인덱스
        /// </summary>
        [Index(6)]
        public virtual int playerIndex { get; set; }
    }

    [ZeroFormattable]
    public class S_Like {
        public S_Like() {}

        [Index(0)]
        public virtual S_Vector3 pos { get; set; }

        [Index(1)]
        public virtual S_Quaternion rot { get; set; }

        [Index(2)]
        public virtual int index { get; set; }

        /// <summary>
        /// The Index attribute still applies to point even though the doc comment sits between
        /// them.
        /// </summary>
        [Index(3)]
        /// <summary>
        /// 라이크 획득기준 라이크 개수
        /// </summary>
        public virtual int point { get; set; }

        /// <summary>
        /// 0보다 크면 파괴 시간
        /// </summary>
        [Index(4)]
        public virtual int destroyTimestamp { get; set; }
    }

    [ZeroFormattable]
    public class S_BlackoutRoom {
        public S_BlackoutRoom() {}

        [Index(0)]
        public virtual int closeRoomTimestamp { get; set; }

        [Index(1)]
        public virtual bool[] isDoorOpen { get; set; }
    }

    [ZeroFormattable]
    public class S_Blackout {
        public S_Blackout() {}

        [Index(0)]
        public virtual int closeTimestamp { get; set; }

        [Index(1)]
        public virtual int damageDebuffTimestamp { get; set; }

        [Index(2)]
        public virtual int selectRoomIndex { get; set; }

        [Index(3)]
        public virtual int selectDoorIndex { get; set; }

        /// <summary>
        /// Nested records are serialized inside this one, so the room dictionary and death list
        /// travel together with the blackout timers.
        /// </summary>
        [Index(4)]
        public virtual Dictionary<int, S_BlackoutRoom> hashBlackoutRoom { get; set; }

        /// <summary>
        /// CompTime can order this list newest first.
        /// </summary>
        [Index(5)]
        public virtual List<S_DeathTime> listDeathTime { get; set; }

        /// <summary>
        /// 방 선택 입력을 wait 받기 위한 블랙아웃 라운드별 방문 체크
        /// 스킬 초기화를 체크하기 위해서는 방번호 + 시간 으로 체크 해야함
        /// </summary>
        [Index(6)]
        public virtual int lastRoomIndex { get; set; }

        [Index(7)]
        public virtual int lastDoorIndex { get; set; }

        [Index(8)]
        public virtual int lastCloseTimestamp { get; set; }
    }

    [ZeroFormattable]
    public class S_WeaponItem {
        public S_WeaponItem() {}

        [Index(0)]
        public virtual S_Vector3 pos { get; set; }

        [Index(1)]
        public virtual S_Quaternion rot { get; set; }

        [Index(2)]
        public virtual int index { get; set; }

        [Index(3)]
        public virtual int itemID { get; set; }

        [Index(4)]
        public virtual int posIndex { get; set; }
    }

    /// <summary>
    /// 데쓰 캠에서 사용하는 용도
    /// </summary>
    [ZeroFormattable]
    public class S_DeathTime {
        public S_DeathTime() {}

        [Index(0)]
        public virtual int playerID { get; set; }

        /// <summary>
        /// The nickname is kept as raw bytes; whoever writes it chooses the encoding, and readers
        /// must decode it the same way.
        /// </summary>
        [Index(1)]
        public virtual byte[] szNick { get; set; }

        [Index(2)]
        public virtual int charID { get; set; }

        [Index(3)]
        public virtual int charLevel { get; set; }

        [Index(4)]
        public virtual int weaponID { get; set; }

        [Index(5)]
        public virtual int weaponLevel { get; set; }

        [Index(6)]
        public virtual int killCount { get; set; }

        [Index(7)]
        public virtual int timestamp { get; set; }

        [Index(8)]
        public virtual int rank { get; set; }

        /// <summary>
        /// Sorts descending by timestamp. For timestamps 10 and 20, Compare returns 1, so the entry
        /// at 20 comes before the one at 10. Equal timestamps compare as 0.
        /// </summary>
        public class CompTime : IComparer<S_DeathTime> {
            public CompTime () { }

            public int Compare(S_DeathTime lhs, S_DeathTime rhs) {
		        if (lhs.timestamp < rhs.timestamp )
			        return 1;
		        if (lhs.timestamp > rhs.timestamp )
			        return -1;
		        return 0;
	        }
        }
    };
};
