/*
 * Drives count pooled lightning effects from a source object. Setting skillID creates them under
 * the source's first attack position. Each Update rebuilds a path of points and hands it to every
 * effect. The path is either one point at full skill range ahead of this object or the hit
 * positions of all search targets, and a wall ray check can then cut it. count must be set before
 * skillID, because count sizes the effect array.
 */
using UnityEngine;

public class SAObjectLightning : SAObject {
	private GCryptValue<int> m_cvSkillID;					// skill id
	private GList<Vector3> m_listPath = new GList<Vector3>();	// path
	private SACSVSkill.S_Data m_stCSV;						// csv data
	private SAObjectEffectLightning[] m_objEffect;          // beam effect

	public SAObject objSrc { get; set; }					// 빔 출처
	public float distance { get; set; }						// 거리
	
	/// <summary>
	/// Range only limits the value in the inspector. count is read only when skillID creates
	/// effects.
	/// </summary>
	[Range( 1, 10 )]
	public int count = 1;                                   // 개수

	/// <summary>
	/// Write-only, and acts only on change. Zero releases all effects, so Update returns early.
	/// objSrc must be set first, because every effect is parented at its first attack position.
	/// </summary>
	public int skillID {
		set {
			if( m_cvSkillID.value != value ) {
				// release effect
				_ReleaseEffect();
				// create effect
				if( value != 0 ) {
					m_stCSV = GSingleton<SACSVManager>.Inst.skill.GetData( value );
					m_objEffect = new SAObjectEffectLightning[ count ];
					for( int i = 0; i < count; i++ ) {
						if( null != ( m_objEffect[ i ] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffectLightning>( m_stCSV.beamPrefab.value, true, objSrc.tmAttackPos[ 0 ] ) ) ) {
							m_objEffect[ i ].tmCache.localPosition = Vector3.zero;
							m_objEffect[ i ].tmCache.localRotation = Quaternion.identity;
							m_objEffect[ i ].tmCache.localScale = Vector3.one;
						}
					}
					distance = 0f;
				}
				m_cvSkillID.value = value;
			}
		}
	}

	public override void Update() {
		base.Update();
		if( null == m_objEffect ) {
			return;
		}

		var distance = 0f;

		// get target
		GList<SAObject> listTarget = null;
		m_listPath.Clear();
		// Penetrating beams skip the search and aim one point at full range straight ahead.
		// Otherwise every search result becomes a path point in list order, with that same
		// full-range point as the fallback.
		if( m_stCSV.beamPenetrate.value ) {
			m_listPath.Add( tmCache.position + ( tmCache.forward * m_stCSV.distance.value ) );
		}
		else {
			// 안개일 때 안개 밖에 가는 타겟은 검색하지 않음
			var isBlackout = false;
			{
				var csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
				isBlackout = ( SACSVMap.E_TYPE.Blackout == csvMap.type.value ) ? true : false;
			}
			listTarget = GSingletonMono<SAPlayManager>.Inst.Search( tmCache.position, tmCache.forward, tmCache.rotation, m_stCSV.angle.value, m_stCSV.distance.value, m_stCSV.startAngleWidth.value,
				objSrc.index, objSrc.type, objSrc.team, m_stCSV.target.value, true, isBlackout );
			if( listTarget != null && 0 < listTarget.Count ) {
				for( var i = 0; i < listTarget.Count; i++ ) {
					m_listPath.Add( listTarget[ i ].tmHitPos.position );
				}
			}
			else {
				m_listPath.Add( tmCache.position + ( tmCache.forward * m_stCSV.distance.value ) );
			}
		}
		
		// 벽 충돌 체크
		RaycastHit stHit;
		var vFromPos = tmCache.position;
		// Each ray starts at this object's position. On a wall hit while testing index i, entries
		// from i to the end are removed and the hit point is appended. E.g. points A, B, C with a
		// hit while testing B leave A and the hit point.
		for( var i = 0; i < m_listPath.Count; i++ ) {
			if( Physics.Raycast( vFromPos, ( m_listPath[ i ] - vFromPos ).normalized, out stHit, distance, SAObject.layerMask[ (int)E_LAYER_MASK.Ray_Wall ] ) ) {
				for( var j = m_listPath.Count; i < j; j-- ) {
					m_listPath.RemoveAt( j - 1 );
				}
				m_listPath.Add( stHit.point );
				break;
			}
		}

		for( var i = 0; i < m_objEffect.Length; i++ ) {
			// All effects receive the same path points.
			m_objEffect[ i ].target = m_listPath.ToArray();
		}
		this.distance = distance;
	}

	/// <summary>
	/// Returns each effect object to the pool under the play manager's transform and drops the
	/// array. Update then returns early until a new skill is set.
	/// </summary>
	private void _ReleaseEffect() {
		if( null != m_objEffect ) {
			for( var i = 0; i < m_objEffect.Length; i++ ) {
				GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_objEffect[ i ].gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache );
				m_objEffect[ i ] = null;
			}
			m_objEffect = null;
		}
	}
}
