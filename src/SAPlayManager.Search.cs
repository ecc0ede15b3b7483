using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Searches over the live objects of the match (players, summons, monsters and the map's item
/// boxes, towers, antennas and practice dummies) by position, direction, angle, distance, team and
/// target type, and the pull/push of what is found.
/// </summary>
public partial class SAPlayManager
{
	private List<SAObject> m_listCandidate = new List<SAObject>();

	/// <summary>
	/// Objects inside the area: a circle when angle is 360 (or more), otherwise a cone along dir
	/// that is angleWidth wide at pos and opens by angle. Objects count by their edge (size).
	/// index/type name the searching object (for MySelf, and so that it never hits itself; a
	/// summon's owner counts as itself). checkAlive drops dead or hidden objects; includeNoneTeam
	/// makes team-less players (free-for-all, "white" players) enemies of everyone.
	/// Each call returns a new list.
	/// </summary>
	public GList<SAObject> Search(Vector3 pos, Vector3 dir, Quaternion rot, float angle, float distance, float angleWidth,
		int index, SAObject.E_OBJECT type, PunTeams.Team team, SACSVSkill.E_TARGET target, bool checkAlive, bool includeNoneTeam)
	{
		GList<SAObject> listResult = new GList<SAObject>();

		if (SACSVSkill.E_TARGET.None == target || SACSVSkill.E_TARGET.Total == target)
			return listResult;

		int ownerIndex = -1;
		if (SAObject.E_OBJECT.Player == type)
			ownerIndex = index;
		else if (SAObject.E_OBJECT.Summon == type)
			ownerIndex = m_summon.GetPlayerIndex(index);

		Vector3 forward = dir;
		forward.y = 0f;
		if (0.000001f > forward.sqrMagnitude)
		{
			forward = rot * Vector3.forward;
			forward.y = 0f;
		}
		if (0.000001f > forward.sqrMagnitude)
			forward = Vector3.forward;
		forward.Normalize();

		_CollectCandidate();
		for (int i = 0; i < m_listCandidate.Count; ++i)
		{
			SAObject obj = m_listCandidate[i];
			if (null == obj || false == obj.gameObject.activeInHierarchy)
				continue;

			if (checkAlive && 0 >= obj.hp)
				continue;

			bool IsSelf = (obj.type == type && obj.index == index);
			bool IsOwner = (0 <= ownerIndex && SAObject.E_OBJECT.Player == obj.type && obj.index == ownerIndex);

			if (false == _IsTarget(obj, IsSelf, IsOwner, team, target, includeNoneTeam))
				continue;

			// The searcher itself is always in reach of its own MySelf/AllyAll search.
			if (false == IsSelf && false == _IsInArea(obj, pos, forward, angle, distance, angleWidth))
				continue;

			listResult.Add(obj);
		}
		m_listCandidate.Clear();

		return listResult;
	}

	/// <summary>
	/// Search from an object's own position and facing.
	/// </summary>
	public GList<SAObject> SearchIndexList(SAObject objSrc, float angle, float distance, float angleWidth, PunTeams.Team team, SACSVSkill.E_TARGET target, bool checkAlive, bool includeNoneTeam)
	{
		if (null == objSrc)
			return new GList<SAObject>();

		return Search(objSrc.tmCache.position, objSrc.tmCache.forward, objSrc.tmCache.rotation, angle, distance, angleWidth,
			objSrc.index, objSrc.type, team, target, checkAlive, includeNoneTeam);
	}

	/// <summary>
	/// Search result as the JSON list of SAObject.S_Index the skill RPCs carry.
	/// </summary>
	public string SearchIndexString(SAObject objSrc, float angle, float distance, float angleWidth, PunTeams.Team team, SACSVSkill.E_TARGET target, bool checkAlive, bool includeNoneTeam)
	{
		return GetObjectListToString(SearchIndexList(objSrc, angle, distance, angleWidth, team, target, checkAlive, includeNoneTeam));
	}

	public string SearchIndexString(Vector3 pos, Vector3 dir, Quaternion rot, float angle, float distance, float angleWidth,
		int index, SAObject.E_OBJECT type, PunTeams.Team team, SACSVSkill.E_TARGET target, bool checkAlive, bool includeNoneTeam)
	{
		return GetObjectListToString(Search(pos, dir, rot, angle, distance, angleWidth, index, type, team, target, checkAlive, includeNoneTeam));
	}

	public List<SAObject.S_Index> GetObjectListToIndexList(GList<SAObject> listObject)
	{
		List<SAObject.S_Index> list = new List<SAObject.S_Index>();
		if (null == listObject)
			return list;

		for (int i = 0; i < listObject.Count; ++i)
		{
			if (null == listObject[i])
				continue;
			list.Add(new SAObject.S_Index(listObject[i].type, listObject[i].index));
		}
		return list;
	}

	public string GetObjectListToString(GList<SAObject> listObject)
	{
		return JsonConvert.SerializeObject(GetObjectListToIndexList(listObject));
	}

	/// <summary>
	/// Pull (every call, while pullSpeedRate is set) or push (once, pushMoveDistance away) the
	/// targets around pos, e.g. a bullet's or a summon's blast. range is the area's diameter.
	/// </summary>
	public void UpdateObjectMovement(Vector3 pos, int senderIndex, SAObject.E_OBJECT sendType, PunTeams.Team senderTeam, SACSVSkill.E_TARGET target,
		float range, float pullSpeedRate, string pullHitEffect, float pushMoveDistance, float pushMoveTime, float pushMaxHeight, string pushHitEffect, bool includeNoneTeam)
	{
		if (m_IsGameOver || Mathf.Approximately(range, 0f))
			return;

		GList<SAObject> listTarget = Search(pos, Vector3.forward, Quaternion.identity, 360f, range * 0.5f, 0f,
			senderIndex, sendType, senderTeam, target, true, includeNoneTeam);

		int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		for (int i = 0; i < listTarget.Count; ++i)
		{
			SAObject obj = listTarget[i];
			if (null == obj || false == _IsMovable(obj))
				continue;

			Vector3 vDir = obj.tmCache.position - pos;
			vDir.y = 0f;
			float fDist = vDir.magnitude;

			if (0f < pullSpeedRate)
			{
				// Towards the centre at the object's own speed times the rate, never past it.
				if (0.05f >= fDist)
					continue;

				float fMove = Mathf.Min(fDist, obj.movementSpeed * pullSpeedRate * Time.deltaTime);
				Vector3 vTarget = obj.tmCache.position - vDir / fDist * fMove;
				bool IsStart = false == obj.isTargetPos;
				if (obj.SetTargetPos(timestamp, vTarget, Mathf.Max(Time.deltaTime, 0.01f), 0f, 1, 0f, true) && IsStart && false == string.IsNullOrEmpty(pullHitEffect))
					SAObjectEffect.Create(pullHitEffect, obj.tmCache, false, false);
			}
			else if (0f < pushMoveDistance)
			{
				Vector3 vPush = (0.0001f < fDist) ? vDir / fDist : obj.tmCache.forward * -1f;
				obj.SetTargetPos(timestamp, obj.tmCache.position, vPush, pushMoveDistance, Mathf.Max(pushMoveTime, 0.01f), pushMaxHeight, 2, false, pushHitEffect);
			}
		}
	}

	//------------------------------------------------------------------------------
	// private
	//------------------------------------------------------------------------------
	/// <summary>
	/// Players move only on the client that drives them (the local player, or an AI player this
	/// client owns); the others follow by sync. Other objects move on every client alike.
	/// </summary>
	private bool _IsMovable(SAObject obj)
	{
		if (SAObject.E_OBJECT.Player != obj.type)
			return SAObject.E_OBJECT.Monster == obj.type || SAObject.E_OBJECT.Practice == obj.type;

		SAObjectPlayer player = obj as SAObjectPlayer;
		if (null == player)
			return false;

		if (player == myPlayer)
			return true;

		if (null == player.objSync || false == player.objSync.connectting)
			return m_aiPlayer.IsObjectOwner(player.index);

		return false;
	}

	private void _CollectCandidate()
	{
		m_listCandidate.Clear();

		foreach (var pair in m_hashPlayer)
		{
			if (null != pair.Value)
				m_listCandidate.Add(pair.Value);
		}
		foreach (var pair in m_summon.hashData)
		{
			if (null != pair.Value)
				m_listCandidate.Add(pair.Value);
		}
		foreach (var pair in m_monster.hashData)
		{
			if (null != pair.Value)
				m_listCandidate.Add(pair.Value);
		}

		if (null == m_map)
			return;

		if (null != m_map.hashItemBox)
		{
			foreach (var pair in m_map.hashItemBox)
			{
				if (null != pair.Value && null != pair.Value.objItemBox)
					m_listCandidate.Add(pair.Value.objItemBox);
			}
		}

		SAMapAntenna mapAntenna = m_map as SAMapAntenna;
		if (null != mapAntenna)
		{
			if (null != mapAntenna.hashDefence)
			{
				foreach (var pair in mapAntenna.hashDefence)
				{
					if (null != pair.Value && null != pair.Value.objDefence)
						m_listCandidate.Add(pair.Value.objDefence);
				}
			}
			if (null != mapAntenna.hashAntenna)
			{
				foreach (var pair in mapAntenna.hashAntenna)
				{
					if (null != pair.Value && null != pair.Value.objAntenna)
						m_listCandidate.Add(pair.Value.objAntenna);
				}
			}
		}

		SAMapPractice mapPractice = m_map as SAMapPractice;
		if (null != mapPractice && null != mapPractice.dummy)
		{
			for (int i = 0; i < mapPractice.dummy.Length; ++i)
			{
				if (null != mapPractice.dummy[i] && null != mapPractice.dummy[i].obj)
					m_listCandidate.Add(mapPractice.dummy[i].obj);
			}
		}
	}

	private static bool _IsTarget(SAObject obj, bool IsSelf, bool IsOwner, PunTeams.Team team, SACSVSkill.E_TARGET target, bool includeNoneTeam)
	{
		switch (target)
		{
			case SACSVSkill.E_TARGET.MySelf:	return IsSelf;
			case SACSVSkill.E_TARGET.AllyAll:	return IsSelf || IsOwner || _IsAlly(obj, team);
			case SACSVSkill.E_TARGET.AllyOnly:	return false == IsSelf && (IsOwner || _IsAlly(obj, team));
			case SACSVSkill.E_TARGET.Enemy:		return false == IsSelf && false == IsOwner && _IsEnemy(obj, team, includeNoneTeam);
			case SACSVSkill.E_TARGET.Both:		return false == IsSelf && false == IsOwner;
		}
		return false;
	}

	private static bool _IsAlly(SAObject obj, PunTeams.Team team)
	{
		return PunTeams.Team.none != team && obj.team == team;
	}

	private static bool _IsEnemy(SAObject obj, PunTeams.Team team, bool includeNoneTeam)
	{
		if (PunTeams.Team.none == obj.team)
		{
			// Neutral objects (boxes, monsters, dummies) are everybody's target; team-less players
			// only where every player fights alone.
			if (SAObject.E_OBJECT.Player == obj.type)
				return includeNoneTeam || PunTeams.Team.none != team;
			return true;
		}
		return obj.team != team;
	}

	private static bool _IsInArea(SAObject obj, Vector3 pos, Vector3 forward, float angle, float distance, float angleWidth)
	{
		Vector3 vDist = obj.tmCache.position - pos;
		vDist.y = 0f;
		float fRadius = Mathf.Max(0f, obj.size * 0.5f);
		float fDist = vDist.magnitude;

		if (fDist - fRadius > distance)
			return false;

		if (360f <= angle || fDist <= fRadius)
			return true;

		if (180f <= angle)
			return Vector3.Angle(forward, vDist) <= angle * 0.5f;

		float fAlong = Vector3.Dot(vDist, forward);
		if (fAlong < -fRadius)
			return false;

		float fPerp = (vDist - forward * fAlong).magnitude;
		float fHalfWidth = angleWidth * 0.5f + Mathf.Max(0f, fAlong) * Mathf.Tan(angle * 0.5f * Mathf.Deg2Rad);
		return fPerp - fRadius <= fHalfWidth;
	}
}
