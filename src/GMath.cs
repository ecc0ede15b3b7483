/*
 * Provides stateless geometry helpers for the game: four-way direction indices, rotation of grid
 * strings, pixel and texture-coordinate conversion, overlap tests, XZ-plane rotations and
 * intersections, jump stepping, and camera, screen and UI position mapping. The direction finders,
 * the unit-step lookup and the grid rotators all share the 0 to 3 index scheme. Internal reuse is
 * limited: GetJumpPosTime repeatedly steps GetJumpPos, the rotators share _GeSelRotate, and GetUV
 * round-trips through ConvertToTexCoords. Moving is the only instance method, and it keeps its
 * turning state in ref arguments owned by the caller.
 */
using UnityEngine;

public class GMath
{
    /// <summary>
    /// Indices 0 to 3 run Right, Up, Left, Down, and Total is 4; the diagonal-named members reuse
    /// the values 0 to 3, so RightDown equals Right and LeftDown equals Down.
    /// </summary>
    public enum E_DIR : int
    {
        Right = 0,
        Up,
        Left,
        Down,
        Total,
        RightDown = E_DIR.Right,
        RightUp,
        LeftUp,
        LeftDown,
    };

    /// <summary>
    /// Maps 0 to (1,0), 1 to (0,-1), 2 to (-1,0) and 3 to (0,1); any other value, including the -1
    /// that GetDirection returns for a zero offset, yields Vector2.zero.
    /// </summary>
    public static Vector2 GetSelDirection( int nDir ) {
        Vector2 v = Vector2.zero;

        switch ( (E_DIR)nDir ) {
            case E_DIR.RightDown:
                v.x = 1.0f;
                v.y = 0.0f;
                break;
            case E_DIR.RightUp:
                v.x = 0.0f;
                v.y = -1.0f;
                break;
            case E_DIR.LeftUp:
                v.x = -1.0f;
                v.y = 0.0f;
                break;
            case E_DIR.LeftDown:
                v.x = 0.0f;
                v.y = 1.0f;
                break;
        }
        return v;
    }

    /// <summary>
    /// Passing source minus destination makes the index point from vSrc toward vDst; z is ignored.
    /// </summary>
    public static int GetDirection( Vector3 vSrc, Vector3 vDst ) {
        return GetDirection( vSrc.x - vDst.x, vSrc.y - vDst.y );
    }

    /// <summary>
    /// Returns the opposite index for 0 to 3: 0 gives 2+0-0=2, 1 gives 3, 2 gives 2+0-2=0 and 3
    /// gives 2+1-2=1.
    /// </summary>
    public static int GetInvDirection( int nDir ) {
        return 2 + nDir % 2 - nDir / 2 * 2;
    }
    
    public static int GetDirection(float fX, float fY) {
        // An offset within Mathf.Epsilon of zero on both axes has no direction, so the method
        // returns -1.
        if ( Mathf.Epsilon > Mathf.Abs( fX ) && Mathf.Epsilon > Mathf.Abs( fY ) ) {
            return -1;
        }

        // Negating fY and adding 180 moves the angle into 0 to 360; for (1,0) Atan2 gives 0, so
        // fDir is 180.
        float fDir = Mathf.Atan2( -fY, fX ) * Mathf.Rad2Deg + 180.0f;
        fDir = Mathf.Epsilon > fDir ? 360.0f + fDir : fDir;
        // Each 90 degree band picks one index: 180 gives (4-2)%4 = 2 (Left), 90 gives 3, 270 gives
        // 1, and 360 gives 0. Each band starts at an axis instead of being centred on it.
        return ( 4 - (int)( fDir / 90.0f ) ) % 4;
    }

    /// <summary>
    /// Rotates a row-major grid stored one character per cell, nSizeX wide and nSizeY tall, by turn
    /// nDir. Cells are written with stride nSizeX, and any slot that is not written keeps '0'.
    /// </summary>
    public static string GetRotate( int nDir, string strBlock, int nSizeX, int nSizeY ) {
        char[] cRotate = new char[strBlock.Length];
        int nRX = 0, nRY = 0;
        for ( int i = 0; i < cRotate.Length; i ++ ) {
            cRotate[i] = '0';
        }
        for ( int j = 0; j < nSizeY; j ++ ) {
            for ( int i = 0; i < nSizeX; i ++ ) {
                _GeSelRotate( ref nRX, ref nRY, i, j, nDir, nSizeX, nSizeY );
                cRotate[nRX + nRY * nSizeX] = strBlock[i + j * nSizeX];
            }
        }
        return new string( cRotate );
    }

    /// <summary>
    /// Rotates an nCrashX by nCrashY block held inside a grid string whose rows are nSize
    /// characters wide, using that stride for both reads and writes.
    /// </summary>
    public static string GetRotate( ref int nX, ref int nY, ref int nPosInfo, int nOldPos, int nDir
                                    , int nTotalDir, string szCrashPos, int nSize, int nCrashX, int nCrashY ) {

        if ( 1 == nCrashX && 1 == nCrashY ) {
            return szCrashPos;
        }

        char[] cRotate = new char[szCrashPos.Length];
        int nRX = 0, nRY = 0;
        for ( int i = 0; i < cRotate.Length; i++ ) {
            cRotate[i] = '0';
        }
        // When only two turns are allowed, a block that is wider than tall or at least 2x2 keeps
        // turn 0, and every other turn becomes 3.
        if ( 2 == nTotalDir ) {
            if ( ( nCrashX > nCrashY ) || ( 1 < nCrashX && 1 < nCrashY ) ) {
                nDir = 0 == nDir ? 0 : 3;
            }
        }
        for ( int j = 0; j < nCrashY; j++ ) {
            for ( int i = 0; i < nCrashX; i++ ) {
                _GeSelRotate( ref nRX, ref nRY, i, j, nDir, nCrashX, nCrashY );
                cRotate[nRX + nRY * nSize] = szCrashPos[i + j * nSize];
            }
        }
        return new string( cRotate );
    }

    /// <summary>
    /// Maps cell (x,y) of a grid that is nCrashX wide and nCrashY tall. Turn 0 keeps the cell, 1
    /// gives (y, W-1-x), 2 mirrors both axes and 3 gives (H-1-y, x); for a 3x2 grid, turn 1 sends
    /// (0,1) to (1,2). Any other nDir leaves nRX and nRY unchanged.
    /// </summary>
    static void _GeSelRotate( ref int nRX, ref int nRY, int x, int y, int nDir, int nCrashX, int nCrashY ) {
        switch ( nDir ) {
            case 0:
                nRX = x;
                nRY = y;
                break;
            case 1:
                nRX = y;
                nRY = nCrashX - 1 - x;
                break;
            case 2:
                nRX = nCrashX - 1 - x;
                nRY = nCrashY - 1 - y;
                break;
            case 3:
                nRX = nCrashY - 1 - y;
                nRY = x;
                break;
        }
    }

    /// <summary>
    /// Unlike the Rect overloads, this method does not check width or height.
    /// </summary>
    public static Vector2 ConvertToTexCoords( Vector2 pt, int width, int height ) {
        Vector2 finalCoord = Vector2.zero;
        finalCoord.x = pt.x / width;
        finalCoord.y = pt.y / height;
        return finalCoord;
    }

    /// <summary>
    /// Flooring truncates partial pixels, so 0.999 on a 100 pixel axis becomes 99.
    /// </summary>
    public static Vector2 ConvertToPixels( Vector2 pt, int width, int height ) {
        Vector2 coord = Vector2.zero;
        coord.x = Mathf.Floor( pt.x * width );
        coord.y = Mathf.Floor( pt.y * height );
        return coord;
    }

    public static Rect ConvertToPixels( Rect rc, int width, int height ) {
        Rect r = rc;
        // Non-positive sizes return the rectangle unchanged; the other two Rect methods below use
        // the same rule.
        if ( 0 < width && 0 < height ) {
            r.x = Mathf.Floor( rc.x * width );
            r.y = Mathf.Floor( rc.y * height );
            r.width = Mathf.Floor( rc.width * width );
            r.height = Mathf.Floor( rc.height * height );
        }
        return r;
    }

    public static Rect ConvertToTexCoords( Rect rc, int width, int height ) {
        Rect r = rc;
        if ( 0 < width && 0 < height ) {
            r.x = rc.x / width;
            r.y = rc.y / height;
            r.width = rc.width / width;
            r.height = rc.height / height;
        }
        return r;
    }

    public static Rect GetUV( Rect rcUV, int width, int height ) {
        Rect rcPos = rcUV;
        if ( 0 < width && 0 < height ) {
            // Insets the area by half a pixel on each side before converting back. On a 256 pixel
            // axis, x 0 and width 0.5 become pixel x 0.5 and width 127, which convert back to
            // about 0.00195 and 0.496.
            rcPos.x = rcUV.x * width + 0.5f;
            rcPos.y = rcUV.y * height + 0.5f;
            rcPos.width = rcUV.width * width - 1.0f;
            rcPos.height = rcUV.height * height - 1.0f;

            rcPos = ConvertToTexCoords( rcPos, width, height );
        }
        return rcPos;
    }

    /// <summary>
    /// Compares centres against summed half sizes, so negative widths still work. Overlap must be
    /// strict on both axes, so rectangles that only touch do not collide.
    /// </summary>
    public static bool IsCollision( Rect rcDest, Rect rcSrc ) {
        Vector2 vHalfSize1 = Vector2.zero;
        Vector2 vHalfSize2 = Vector2.zero;

        Vector2 vCentor1 = Vector2.zero;
        Vector2 vCentor2 = Vector2.zero;

        vHalfSize1.x = Mathf.Abs( rcSrc.xMax - rcSrc.xMin ) * 0.5f;
        vHalfSize1.y = Mathf.Abs( rcSrc.yMax - rcSrc.yMin ) * 0.5f;

        vHalfSize2.x = Mathf.Abs( rcDest.xMax - rcDest.xMin ) * 0.5f;
        vHalfSize2.y = Mathf.Abs( rcDest.yMax - rcDest.yMin ) * 0.5f;

        vCentor1.x = rcSrc.xMin + vHalfSize1.x;
        vCentor1.y = rcSrc.yMin + vHalfSize1.y;

        vCentor2.x = rcDest.xMin + vHalfSize2.x;
        vCentor2.y = rcDest.yMin + vHalfSize2.y;

        return ( Mathf.Abs( vCentor1.x - vCentor2.x ) < ( vHalfSize1.x + vHalfSize2.x ) ) && ( Mathf.Abs( vCentor1.y - vCentor2.y ) < ( vHalfSize1.y + vHalfSize2.y ) );
    }

    public static bool IsCollision( Rect rcDest, Vector3 vMouse ) {
        // Min edges are inclusive and max edges are exclusive, so two adjacent rectangles never
        // both contain a point; z is ignored.
        if ( rcDest.xMin <= vMouse.x && rcDest.xMax > vMouse.x && rcDest.yMin <= vMouse.y && rcDest.yMax > vMouse.y ) {
            return true;
        }
        return false;
    }
    //ptRect : 회전하고 싶은 좌표
    //ptPos : 회전하고 싶은 좌표의 중점
    //프로퍼티에 들어갈 회전 값 -360 ~ 360
    //float fRotate : 회전할 프로퍼티의 값(Z축 회전)
    public static Vector2 GetRectToPos( Vector2 ptRect, Vector2 ptPos, float fRotate ) {
        // Positive degrees rotate counterclockwise in a y-up frame: (1,0) about the origin by 90
        // gives (0,1).
        float fVX = ptRect.x - ptPos.x;
        float fVY = ptRect.y - ptPos.y;
        float fCos = Mathf.Cos( fRotate * Mathf.Deg2Rad );
        float fSin = Mathf.Sin( fRotate * Mathf.Deg2Rad );
        Vector2 ptReturn = Vector2.zero;
        ptReturn.x = ptPos.x + ( fVX * fCos ) - ( fVY * fSin );
        ptReturn.y = ptPos.y + ( fVX * fSin ) + ( fVY * fCos );
        return ptReturn;
    }

    //float fRotate : 회전할 프로퍼티의 값(Z축 회전)
    public static Vector2[] GetRect2Vertex( Vector2 ptPos, Vector2 ptSize, float fRotate ) {
        Vector2[] rcRect = new Vector2[4];
        // Corners run top-left, top-right, bottom-right, bottom-left in a y-up frame, and each is
        // rotated about ptPos.
        rcRect[0] = GetRectToPos( new Vector2( ptPos.x - ptSize.x / 2.0f, ptPos.y + ptSize.y / 2.0f ), ptPos, fRotate );
        rcRect[1] = GetRectToPos( new Vector2( ptPos.x + ptSize.x / 2.0f, ptPos.y + ptSize.y / 2.0f ), ptPos, fRotate );
        rcRect[2] = GetRectToPos( new Vector2( ptPos.x + ptSize.x / 2.0f, ptPos.y - ptSize.y / 2.0f ), ptPos, fRotate );
        rcRect[3] = GetRectToPos( new Vector2( ptPos.x - ptSize.x / 2.0f, ptPos.y - ptSize.y / 2.0f ), ptPos, fRotate );
        return rcRect;
    }

    /// <summary>
    /// Angles are measured from +X toward +Z, and y stays 0.
    /// </summary>
    public static Vector3 GetAnglePos( float fForwardRad, float fDeg ) {
        Vector3 vReturn = Vector3.zero;

        vReturn.x = Mathf.Cos( fForwardRad + fDeg * Mathf.Deg2Rad );
        vReturn.z = Mathf.Sin( fForwardRad + fDeg * Mathf.Deg2Rad );

        return vReturn.normalized;
    }

    public static Vector3 GetAnglePos( Vector3 vForward, float fDeg ) {
        Vector3 vReturn = Vector3.zero;
        // Recovers the heading from the XZ components: forward (0,0,1) gives pi/2, and fDeg 90
        // then yields about (-1,0,0).
        float fForwardRad = Mathf.Atan2( vForward.z, vForward.x );
        vReturn.x = Mathf.Cos( fForwardRad + fDeg * Mathf.Deg2Rad );
        vReturn.z = Mathf.Sin( fForwardRad + fDeg * Mathf.Deg2Rad );

        return vReturn.normalized;
    }
    
    /// <summary>
    /// Returns the offset vector with y dropped, not its length; the parameters are copies, so the
    /// caller's vectors keep their y.
    /// </summary>
    public static Vector3 GetDistanceXZ( Vector3 vTarget, Vector3 vPos ) {
        vTarget.y = 0.0f;
        vPos.y = 0.0f;

        Vector3 vGap = vTarget - vPos;

        return vGap;
    }

    public static bool GetIntersectPoint( Vector3 AP1, Vector3 AP2, Vector3 BP ) {
        // This is twice the signed XZ area of the triangle AP1, AP2, BP. Only an exact zero
        // returns true, meaning BP lies on the unbounded line through AP1 and AP2; there is no
        // tolerance and no segment bound.
        float a = Mathf.Abs((AP2.z - AP1.z) * (BP.x - AP1.x) - (BP.z - AP1.z) * (AP2.x - AP1.x));
        if (a > 0.0f) {
            return false;
        }

        return true;
    }

    public static bool GetIntersectPoint( Vector3 AP1, Vector3 AP2, Vector3 BP1, Vector3 BP2, out Vector3 IP ) {
        // BP1 on A's line is returned as the hit without checking that it lies within segment A.
        if ( GetIntersectPoint( AP1, AP2, BP1 ) ) {
            IP = BP1;
            return true;
        }

        // A near-zero cross product of the two directions means parallel or degenerate segments,
        // which report no hit with IP at zero.
        float a = ( ( BP2.z - BP1.z ) * ( AP2.x - AP1.x ) ) - ( ( BP2.x - BP1.x ) * ( AP2.z - AP1.z ) );
        IP = Vector3.zero;
        if ( 0.0001f >= Mathf.Abs( a ) ) {
            return false;
        }

        float ua = (BP2.x - BP1.x) * (AP1.z - BP1.z) - (BP2.z - BP1.z) * (AP1.x - BP1.x);
        float ub = (AP2.x - AP1.x) * (AP1.z - BP1.z) - (AP2.z - AP1.z) * (AP1.x - BP1.x);
        // ca and cb are the fractions along A and B. Both must lie in (0.0001, 1], so a crossing
        // at a start point is rejected but one at an end point is kept.
        float ca = ua / a;
        float cb = ub / a;

        if ( 0.0001f >= ca || 1.0f < ca || 0.0001f >= cb || 1.0f < cb) {
            return false;
        }
        // The hit is rounded up to whole units on x and z and flattened to y 0.
        IP.x = Mathf.Ceil( AP1.x + ca * ( AP2.x - AP1.x ) );
        IP.y = 0.0f;
        IP.z = Mathf.Ceil( AP1.z + ca * ( AP2.z - AP1.z ) );

        return true;
    }

    public static Vector3 GetRotationPos( Vector3 vPos, Vector3 vParentPos, Vector3 vRotation ) {
        // Negating the yaw matches Unity's rotation about Y, so yaw 90 turns (0,0,1) into (1,0,0).
        // Only vRotation.y is used, and y is just offset by the parent.
        float fRad = -vRotation.y * Mathf.Deg2Rad;
        float fCos = Mathf.Cos( fRad );
        float fSin = Mathf.Sin( fRad );
        Vector3 vRotationPos = Vector3.zero;
        vRotationPos.x = vParentPos.x + ( vPos.x * fCos ) - ( vPos.z * fSin );
        vRotationPos.y = vParentPos.y + ( vPos.y );
        vRotationPos.z = vParentPos.z + ( vPos.x * fSin ) + ( vPos.z * fCos );

        return vRotationPos;
    }

    public static Vector3 GetRotationForward( Vector3 vRotation ) {
        Vector3 vForward = new Vector3( 0.0f, 0.0f, 1.0f );

        return GetRotationPos( vForward, Vector3.zero, vRotation );
    }

    public static Vector3 GetRotationRight( Vector3 vRotation ) {
        Vector3 vForward = new Vector3( 0.0f, 0.0f, 1.0f );
        // Adding 90 degrees of yaw to forward gives right, so yaw 0 yields (1,0,0); vRotation is a
        // copy, so the caller's value is unchanged.
        vRotation.y += 90.0f;

        return GetRotationPos( vForward, Vector3.zero, vRotation );
    }

    public static Vector3 GetJumpPos( Vector3 vPos, Vector3 vDir, float fDeltaTime
                                   , float fGravity, ref float fPower, float fMaxHeight ) {
        if ( Mathf.Approximately( fDeltaTime, 0.0f ) ) {
            return vPos;
        }

        // Clamping the step to 0.05 s stops one long frame from moving the body too far.
        fDeltaTime = Mathf.Min( 0.05f, fDeltaTime );
        // a is the triangular number of fMaxHeight. Each step moves by the drop in fPower's
        // triangular number, scaled by fMaxHeight/a.
        float a = ( fMaxHeight * ( fMaxHeight + 1.0f ) ) / 2.0f;

        float fAccel = fGravity * fDeltaTime;
        float fOldPower = fPower;

        // These drops telescope, so the moves made while fPower falls from fMaxHeight to exactly 0
        // sum to fMaxHeight. With fMaxHeight 2 and fAccel 1, the steps are 2/3*2 = 1.333 and then
        // 1/3*2 = 0.667. Later steps shrink to zero and then turn negative, which produces the
        // fall.
        float b1 = ( ( fOldPower * ( fOldPower + 1.0f ) ) / 2.0f )
                    - ( ( ( fOldPower - fAccel ) * ( ( fOldPower - fAccel ) + 1.0f ) ) / 2.0f );

        float fMoveHeight = ( b1 / a ) * fMaxHeight;

        vPos += vDir * fMoveHeight;

        fPower = fPower - fAccel;

        return vPos;
    }

    public static float GetJumpPosTime( Vector3 vDir, float fHeight, float fGravity, float fMaxHeight ) {
        // Simulates 60 steps per second from the origin with fPower set to fMaxHeight. It returns
        // the elapsed time once y is no longer above fHeight, and always counts at least one step.
        float fVelocity = fMaxHeight;
        Vector3 vCurPos = Vector3.zero;
        float fFallTime = 0.0f;
        do {
            vCurPos = GetJumpPos( vCurPos, vDir, 0.01666f, fGravity, ref fVelocity, fMaxHeight );

            // 낙하시점의 시간
            fFallTime += 0.01666f;
        }
        while ( vCurPos.y > fHeight );

        return fFallTime;
    }

	public bool Moving(Transform tmSrc, Vector3 target, float moveSpeed, float deltaTime,
	                   float rotateSpeed, float decRotSpeed, ref Vector3 rotateTargetPos, ref float rotateTime)
	{
		Vector3 srcPos = tmSrc.position;
        Vector3 targetDir = target - tmSrc.position;

        float distance = targetDir.magnitude;

		// A target that moved by more than about 0.0316 units restarts the turn timer; otherwise
		// the timer accumulates.
		if (0.001f < (rotateTargetPos - target).sqrMagnitude) {
			rotateTime = 0.0f;
			rotateTargetPos = target;
		}
        else {
			rotateTime += deltaTime;
        }

		// The turn completes once rotateTime reaches the remaining travel time divided by
		// rotateSpeed: distance 10, moveSpeed 5 and rotateSpeed 2 give 1 second. That limit
		// shrinks as the mover approaches.
		tmSrc.rotation = Quaternion.Slerp(tmSrc.rotation, Quaternion.LookRotation(targetDir.normalized, Vector3.up),
		                                   Mathf.Clamp01( rotateTime / ( distance / moveSpeed / rotateSpeed) ) );

        float frontDot = Vector3.Dot(tmSrc.forward, targetDir.normalized);
        // 옆면이면 느리게 이동
        float fDotSpeed = (1.0f - frontDot) / 2.0f;

        // fDotSpeed runs from 0 when facing the target to 1 when facing away. At 90 degrees it is
        // 0.5, so decRotSpeed 1 halves the speed.
        float fMoveSpeed = (moveSpeed - moveSpeed * (fDotSpeed * decRotSpeed)) * deltaTime ;
        
        // Capping the step at the remaining distance prevents overshoot and makes the arrival test
        // true on the final step.
        fMoveSpeed = Mathf.Min(fMoveSpeed, distance);
        
        tmSrc.position = srcPos + tmSrc.forward * fMoveSpeed;

		if (fMoveSpeed >= distance) {
			return true;
		}
		return false;
	}

	public static Vector3 GetWorldPos2UIPos(Vector3 vWorldPos, Vector3 vUIPos, Camera camWorld, Camera camUI) {

		// The world camera's viewport depth is reused as the distance in front of the UI camera,
		// and then z is flattened.
		Vector3 vPos = camWorld.WorldToViewportPoint (vWorldPos);
		Vector3 vUIMove = camUI.ViewportToWorldPoint (vPos);
		vUIMove.z = 0f;
		return vUIMove;
    }

	// UI의 좌표를 월드 좌표로.
	public static Vector3 GetUIPos2WorldPos(Vector3 vWorldPos, Vector3 vUIPos, Camera camWorld, Camera camUI, float fZ) {
		Vector3 vPos = camUI.WorldToViewportPoint (vUIPos);
		// Viewport z 1 places a point one unit in front of the world camera; that point only
		// serves to form the ray direction.
		vPos.z = 1f;
		Vector3 vUIMove = camWorld.ViewportToWorldPoint (vPos);

		Vector3 vDir = (vUIMove - camWorld.transform.position).normalized;

		// Advances along the ray by the z gap divided by the ray's z component, so the result
		// lands on the plane z = fZ.
		vUIMove += vDir.normalized * ((fZ - vUIMove.z) / vDir.z);
		return vUIMove;
	}

    // 화면 그대로 유지하도록 스케일값 구함.
    public static float GetCameraDistancePixel(Camera cam, Transform tmSrc, float pixel) {
		if( null == cam )
			return 1f;
        float dis = (tmSrc.position - cam.transform.position).magnitude;

        // The result grows with distance and field of view, and shrinks with screen width and
        // world x scale: pixel 100, distance 10, 60 degrees, width 1000 and scale 1 give about
        // 0.524.
        return pixel * dis * cam.fieldOfView * Mathf.Deg2Rad / 2 / Screen.width / tmSrc.lossyScale.x;
    }

    public static Vector3 GetScreenPos2WorldPos(Camera cam, Vector3 screenPos, float fHeight) {
        Ray ray = cam.ScreenPointToRay(screenPos);
        
        // Intersects the ray with the plane y = fHeight: origin y 10, direction y -0.5 and height
        // 0 give a ray length of 20.
        return ray.GetPoint( (ray.origin.y - fHeight) / -ray.direction.y );
    }

	public static Vector3 GetScreenPos2WorldPos(Vector3 origin, Vector3 dir, float height) {
		return origin + dir * ((origin.y - height) / -dir.y);
	}

    public static Vector3 GetSlidingVector(Vector3 dir, Vector3 normal, bool ignoreY = false) {
        // Removes the part of dir along the normal, which must be unit length for a true
        // projection. If dir is parallel to the normal, the result normalizes to zero.
        Vector3 slide = dir - Vector3.Dot(dir, normal) * normal;     

        if (ignoreY) {
            slide.y = 0;
        }
        
        return slide.normalized;
    }
    
    public static float GetRadian(Vector3 pos, Vector3 center, Vector3 delta) {
        Vector3 vPre = (pos - center).normalized;
        Vector3 vAfter = (pos + delta - center).normalized;

        // The difference is the signed angle swept around center, positive when counterclockwise
        // in a y-up frame. It is not wrapped, so crossing the negative x axis gives values near
        // plus or minus 2pi.
        float rad1 = -Mathf.Atan2(vPre.y, vPre.x);
        float rad2 = -Mathf.Atan2(vAfter.y, vAfter.x);

        float rad = rad1 - rad2;

        return rad;
    }

    /// <summary>
    /// Shrinks the longer side to maxSize and keeps the aspect ratio, truncating to whole pixels:
    /// 800x400 with maxSize 200 gives (200,100). Squares take the width branch.
    /// </summary>
    public static Vector2 GetFixedSizeRate( int width, int height, int maxSize ) {
        Vector2 vRet = new Vector2(width, height);
        if ( width < height ) {
            if ( maxSize < height ) {
                vRet.x = (int)( maxSize * (float)width / height );
                vRet.y = maxSize;
            }
        }
        else {
            if ( maxSize < width ) {
                vRet.x = maxSize;
                vRet.y = (int)( maxSize * (float)height / width );
            }
        }
        return vRet;
    }
}
