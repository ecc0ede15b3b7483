/*
 * Assigns each player and AI bot in the room a fixed spawn slot, then turns that slot into a spawn
 * position and rotation. Init builds one sorted list of identifiers per team from the Photon room
 * players and the AI players. On Blackout maps every entry goes into the none list. It also
 * records which identifier belongs to each numeric ID. GetPos uses the player's position in its
 * team list as the slot for the map's initial spawn point, so Init must run before it for
 * registered players to get their slots.
 */
using System.Collections.Generic;
using UnityEngine;


public class SAPlayRespawnPos
{
    private class S_PlayerList
    {
        public List<string> listRed = new List<string>();
        public List<string> listBlue = new List<string>();
        public List<string> listNone = new List<string>();
    }

    private S_PlayerList m_stPlayerList = new S_PlayerList();
    /// <summary>
    /// Maps a Photon player ID, or an AI player's index, to the string stored in the team lists.
    /// Both kinds share one key space, so an equal number overwrites the earlier entry.
    /// </summary>
    private Dictionary<int, string> m_hashPlayerUserID = new Dictionary<int, string>();

    public void Init()
    {
        // Clearing first means repeated Init calls do not leave duplicate entries in the lists.
        Destroy();

        for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; i++)
        {
            PunTeams.Team team = GSingletonMono<SAPlayManager>.Inst.GetTeam(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);
            SACSVMap.S_Data map = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (map.type.value == SACSVMap.E_TYPE.Blackout)
            {
                team = PunTeams.Team.none;
            }
            string userID = GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].UserId;

            List<string> listData = _GetListData(team);
            listData.Add(userID);

            m_hashPlayerUserID[GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID] = userID;
        }

        var iter = GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer.GetEnumerator();
        while (iter.MoveNext())
        {
            PunTeams.Team team = iter.Current.Value.team;
            SACSVMap.S_Data map = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (map.type.value == SACSVMap.E_TYPE.Blackout)
            {
                team = PunTeams.Team.none;
            }
            // AI entries store their index as text, so they sit in the same lists as human user
            // IDs.
            string userID = iter.Current.Value.index.ToString();

            List<string> listData = _GetListData(team);
            listData.Add(userID);

            m_hashPlayerUserID[iter.Current.Value.index] = userID;
        }

        // The lists use string ordering, so "10" sorts before "9". An entry's position after
        // sorting becomes its spawn slot.
        m_stPlayerList.listNone.Sort();
        m_stPlayerList.listRed.Sort();
        m_stPlayerList.listBlue.Sort();
    }

    private List<string> _GetListData(PunTeams.Team team)
    {
        switch (team)
        {
            case PunTeams.Team.none: return m_stPlayerList.listNone;
            case PunTeams.Team.red: return m_stPlayerList.listRed;
            case PunTeams.Team.blue: return m_stPlayerList.listBlue;
        }

        // Any team other than none, red or blue yields null.
        return null;
    }

    public void Destroy()
    {
        m_stPlayerList.listRed.Clear();
        m_stPlayerList.listBlue.Clear();
        m_stPlayerList.listNone.Clear();
        m_hashPlayerUserID.Clear();
    }

    public void GetPos(int index, out UnityEngine.Vector3 pos, out UnityEngine.Quaternion rot)
    {
        PunTeams.Team team = GSingletonMono<SAPlayManager>.Inst.GetTeam(index);
        string userID = string.Empty;

        SACSVMap.S_Data map = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (map.type.value == SACSVMap.E_TYPE.Blackout)
        {
            team = PunTeams.Team.none;
        }

        // Only IDs registered by Init get a slot-based start point. Any other index falls back to
        // the map's general respawn point.
        if (m_hashPlayerUserID.TryGetValue(index, out userID))
        {
            List<string> listData = _GetListData(team);
            // Stays 0 if the user ID is not found in this team's list, for example after a team
            // change since Init.
            int endex = 0;
            for (int i = 0, cnt = listData.Count; i < cnt; i++)
            {
                if (listData[i].Equals(userID))
                {
                    endex = i;
                    break;
                }
            }

            // Example: with the list ["a","b","c"] and user "c", endex is 2 and the time passed on
            // is roomJoinBeginTime + 2.
            int joinBeginTime = GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + endex;

            UnityEngine.Transform pos_n_rot = GSingletonMono<SAPlayManager>.Inst.map.GetInitPlayerPos(team, endex, joinBeginTime);
            if (null != pos_n_rot)
            {
                pos = pos_n_rot.position;
                rot = pos_n_rot.rotation;
            }
            else
            {
                // A null transform from the map gives the origin with identity rotation.
                pos = Vector3.zero;
                rot = Quaternion.identity;
            }
        }
        else
        {
            // This offset uses the raw index rather than a list position.
            GSingletonMono<SAPlayManager>.Inst.map.GetPlayerRespawnPos(team, out pos, out rot, GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + index);
        }
    }
}
