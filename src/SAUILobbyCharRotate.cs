/*
 * Turns a model around its vertical axis by the horizontal drag distance, in degrees.
 */
using UnityEngine;

public class SAUILobbyCharRotate : MonoBehaviour
{
	public Transform tmRotate;

	void OnDrag( Vector2 drag)
	{
		Vector3 eulerAngles = new Vector3( 0, -drag.x, 0 );
		tmRotate.localRotation = Quaternion.Euler( tmRotate.localRotation.eulerAngles + eulerAngles );
	}
}
