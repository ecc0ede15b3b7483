/*
 * Converts between isometric cell coordinates and pixel positions, and between cells and flat tile
 * or wall indices. GetSel2PixelX and GetSel2PixelY hold the projection that every GetSel2Pixel
 * overload shares, and GetPixel2Sel inverts it.
 */
using UnityEngine;

//! @brief Isometric 좌표계 변환을 담당하는 클래스
public class GIsoMetric
{
	// Isometric 픽셀 계산
	public static Vector2 GetPixelSize(Vector2 ptTile, int nTileX, int nTileY, int nMaxWidth)
	{
		Vector2 pixel = Vector2.zero;

		// Halving and then doubling leaves x as the tile width times nTileX: for tile (64, 32),
		// nTileX 10, nTileY 8 and nMaxWidth 10, the size is 640 by 16 × 18 = 288.
		pixel.x = ptTile.x / 2 * nTileX * 2;
		pixel.y = ptTile.y / 2 * (nTileY + nMaxWidth);
		return pixel;
	}

	// Pixel To Sel
	public static Vector2 GetPixel2Sel(Vector2 ptTile, Vector3 vPos)
	{
		Vector2 Sel = Vector2.zero;

		float fx = vPos.x / (-ptTile.x / 2);
		float fy = vPos.y / (-ptTile.y / 2);

		// This undoes the projection. For tile (64, 32), cell (2, 3) maps to pixel (-32, -80), so
		// fx is 1 and fy is 5, which gives (5 - 1) / 2 = 2 and (5 + 1) / 2 = 3; vPos.z is ignored.
		Sel.x = (fy - fx) / 2.0f;
		Sel.y = (fy + fx) / 2.0f;

		Sel.x = Mathf.Floor(Sel.x);
		Sel.y = Mathf.Floor(Sel.y);

		return Sel;
	}

	// Sel X Pixel
	public static float GetSel2PixelX(Vector2 ptTile, int nSelX, int nSelY)
	{
		return -ptTile.x / 2 * (nSelY - nSelX);
	}

	// Sel Y Pixel
	public static float GetSel2PixelY(Vector2 ptTile, int nSelX, int nSelY)
	{
		return -ptTile.y / 2 * (nSelY + nSelX);
	}

	// Sel XY Pixel
	public static Vector2 GetSel2PixelVec2(Vector2 ptTile, int nSelX, int nSelY)
	{
		Vector2 v2SelPixel = new Vector2(GetSel2PixelX(ptTile, nSelX, nSelY), GetSel2PixelY(ptTile, nSelX, nSelY));
		return v2SelPixel;
	}

	// Sel To Pixel
	public static Vector3 GetSel2Pixel(Vector2 ptTile, int nSelX, int nSelY)
	{
		return GetSel2Pixel(ptTile, nSelX, nSelY, false);
	}

	// Sel To Pixel
	public static Vector3 GetSel2Pixel(Vector2 ptTile, Vector2 ptSel)
	{
		return GetSel2Pixel(ptTile, (int)ptSel.x, (int)ptSel.y, false);
	}

	// Sel To Pixel
	public static Vector3 GetSel2Pixel(Vector2 ptTile, int nSelX, int nSelY, bool IsCenter)
	{
		Vector2 v2Pixel = GetSel2PixelVec2(ptTile, nSelX, nSelY);
		Vector3 v3Pixel = new Vector3(v2Pixel.x, v2Pixel.y, 0.0f);

		if (IsCenter)
		{
			v3Pixel.y -= ptTile.y / 2;
		}

		return v3Pixel;
	}

	public static Vector3 GetSel2Pixel(Vector2 ptTile, Vector2 ptSel, bool IsCenter)
	{
		Vector2 v2Pixel = GetSel2PixelVec2(ptTile, (int)ptSel.x, (int)ptSel.y);
		Vector3 v3Pixel = new Vector3(v2Pixel.x, v2Pixel.y, 0.0f);

		if (IsCenter)
		{
			v3Pixel.y -= ptTile.y / 2;
		}

		return v3Pixel;
	}

	// Wall Idx To Sel
	public static Vector2 GetWallIdx2Sel(int nIndex, int nMaxHeight)
	{
		// With nMaxHeight 4, index 0 gives cell (0, 3), index 3 gives (0, 0) and index 5 gives (1,
		// 0); GetSel2WallIdx maps these cells back to the same indices.
		int nSelX = nMaxHeight < nIndex ? nIndex - nMaxHeight : 0;
		int nSelY = nMaxHeight <= nIndex ? 0 : nMaxHeight - nIndex - 1;

		return new Vector2(nSelX, nSelY);
	}

	// Sel To Wall Idx
	public static int GetSel2WallIdx(int nX, int nY, int nMaxHeight)
	{
		return nX == 0 ? nMaxHeight - nY - 1 : nMaxHeight + nX;
	}

	// Sel To Tile Idx
	public static int GetSel2TileIdx(int nX, int nY, int nMaxWidth)
	{
		// Tiles are numbered row by row: with nMaxWidth 10, cell (2, 3) is tile 32.
		return nX + (nY * nMaxWidth);
	}
}
