/*
 * Drives a pooled beam effect for a source object. Setting skillID swaps the effect and loads the
 * skill's CSV row. Each Update then measures how far the beam should reach and hands that length
 * to the effect. The length is the skill's range when the beam penetrates, otherwise the distance
 * to the first search hit, and a ray cast against walls and objects may then shorten it. tmPos or
 * objSrc must be set before skillID, because the new effect is parented under one of them.
 */
using UnityEngine;

public class SAObjectBeam : SAObject {
	private GCryptValue<int> m_cvSkillID;					// skill id
	private SACSVSkill.S_Data m_stCSV;						// csv data
	private SAObjectEffectBeam m_objEffect;					// beam effect

	public SAObject objSrc { get; set; }					// 빔 출처
	public Transform tmPos { get; set; }					// 출처 따로 설정
	public float distance { get; set; }						// 거리

	/// <summary>
	/// Write-only, and setting the current value does nothing. Any change releases the old effect
	/// first. Zero leaves no effect, which makes Update return early. A nonzero id reloads m_stCSV,
	/// places the new effect at local origin under tmPos (or objSrc's first attack position) and
	/// resets distance to 0.
	/// </summary>
	public int skillID {
		set {
			if( m_cvSkillID.value != value ) {
				// release effect
				_ReleaseEffect();
				// create effect
				if( value != 0 ) {
					var tmSrc = ( null == tmPos ) ? objSrc.tmAttackPos[ 0 ] : tmPos;
					m_stCSV = GSingleton<SACSVManager>.Inst.skill.GetData( value );
					if( null != ( m_objEffect = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffectBeam>( m_stCSV.beamPrefab.value, true, tmSrc ) ) ) {
						m_objEffect.tmCache.localPosition = Vector3.zero;
						m_objEffect.tmCache.localRotation = Quaternion.identity;
						m_objEffect.tmCache.localScale = Vector3.one;
					}
					distance = 0f;
				}
				m_cvSkillID.value = value;
			}
		}
	}

	public override void Update() {
		base.Update();
		if( null == objSrc ) {
			return;
		}
		if( null == m_objEffect ) {
			return;
		}

		var vBulletPos = Vector3.zero;
		// vBulletPos is the origin for the search and the ray; objBulletPos supplies the aim
		// direction and rotation.
		var objBulletPos = SAObjectSkill.GetWeaponBulletPos( objSrc, out vBulletPos );

		var distance = 0f;
		// Without a weapon bullet, both the effect length and distance keep their values from the
		// previous frame.
		if( null == objSrc.objWeaponBullet ) {
			return;
		}

		// 벽에 붙으면 거리 0
		if( E_OBJECT.Player == objSrc.type && objSrc.objWeaponBullet.isInWall ) {
			distance = 0f;
		}
		else {
			// beam 관통이 아니면 타겟 검색해서 길이 조절
			if( m_stCSV.beamPenetrate.value ) {
				distance = m_stCSV.distance.value;
			}
			else {
				// 안개일 때 안개 밖에 가는 타겟은 검색하지 않음
				var isBlackout = false;
				{
					var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
					isBlackout = ( SACSVMap.E_TYPE.Blackout == csvMap.type.value ) ? true : false;
				}
				var listTarget = GSingletonMono<SAPlayManager>.Inst.Search( vBulletPos, objBulletPos.tmCache.forward, objBulletPos.tmCache.rotation, m_stCSV.angle.value, m_stCSV.distance.value, m_stCSV.startAngleWidth.value,
					objSrc.index, objSrc.type, objSrc.team, m_stCSV.target.value, true, isBlackout );
				if(listTarget != null && 0 < listTarget.Count ) {
					// Measured from this object's position, not from vBulletPos; e.g. a target 4
					// units away gives 4 before the wall check may shorten it.
					distance = ( listTarget[ 0 ].tmCache.position - tmCache.position ).magnitude;
				}
				else {
					distance = m_stCSV.distance.value;
				}
			}
			// 벽 체크해서 거리 조절
			GColliderCast.S_Collider stCollider;
			// The ray only reaches as far as the length chosen above, so only blockers nearer than
			// the target or the full range cut the beam.
			if( GColliderCast.RayCast( vBulletPos, objBulletPos.tmCache.forward, out stCollider, distance, SAObject.layerMask[ (int)E_LAYER_MASK.Ray_WallObject ] ) ) {
				// 캐릭터 따라가는 방어벽으로 충돌체크 된 경우
				if( stCollider.collider.gameObject.layer == SAObject.layerMask[ (int)E_LAYER_MASK.Object ] ) {
					// e.g. a hit at 3.0 gives a beam of 3.5.
					distance = stCollider.distance + 0.5f;	// object defence collider size가 0.5
				}
				// 충돌체와 충돌
				else {
					distance = stCollider.distance;
				}
			}
		}

		m_objEffect.distance = distance;
		this.distance = distance;
	}

	/// <summary>
	/// Returns the effect to the pool under the play manager's transform. Does nothing when no
	/// effect exists.
	/// </summary>
	private void _ReleaseEffect() {
		if( null != m_objEffect ) {
			GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_objEffect.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
			m_objEffect = null;
		}
	}
}
