/*
 * Runs a tutorial bot that replaces the blackout update entirely, with no searching, action lists
 * or weapon changes. Outside its respawn room it heads to a random spot in that room; inside, it
 * waits a while and then wanders.
 */
using UnityEngine;

public class SAObjectAITutorial : SAObjectAIBlackout
{
	//================================================================================
	// 변수
	//================================================================================
	float m_fWaitTime = 0.0f;

	//================================================================================
	// 함수
	//================================================================================
	public override void _OnUpdate(int seed)
	{
		int nowRoomIndex = GetPosRoomIndex(objSrc.tmCache.position);
		
		// 방
		if (-1 == roomIndex ||
			roomIndex != nowRoomIndex)
		{
			roomIndex = nowRoomIndex;
		}

		if(respawnRoomIndex != roomIndex)
		{
			Vector3 result = Vector3.zero;
			Quaternion quaternion = Quaternion.identity;
			map.GetRoomRandomPos(respawnRoomIndex, out result, out quaternion);
			SetDestination(result);
		}
		else
		{
			// 무작위 행동
			if (false == isDestinationPos)
			{// 이동 중이 아님
				// Whenever isDestinationPos is false, a fresh wait of 1 to 3 seconds is rolled
				// from the seed.
				Random.InitState(seed);
				m_fWaitTime = Random.Range(1.0f, 3.0f);
			}

			if (isDestinationPos)
			{
				// Counts down by SYNC_DELAY per call; for example, a 2.0 wait with a SYNC_DELAY of
				// 0.5 picks a new point 3 to 5 units away on the fourth call.
				m_fWaitTime -= SYNC_DELAY;

				if (0.0f >= m_fWaitTime)
				{
					SetDestination(_GetRandomPos(seed + 2, objSrc.tmCache.position, 3, 5));
				}
			}
		}
	}
}
