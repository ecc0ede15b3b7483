/*
 * Intro scene screen; only exposes its alpha tween.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ZeroFormatter;

public class SAUISceneIntro : GUIBase
{
	public TweenAlpha		tweenAlpha;
}
