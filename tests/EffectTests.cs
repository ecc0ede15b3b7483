// Camera and screen effects (slow motion, event camera, shake and grayscale in a match, material
// animations) and Test.cs (click-to-move for SANavMeshAgent through Physics.Raycast). The
// screen blur under popups has its test in FrameworkTests (ScreensStackAndBackClosesTheTop), and
// GCameraShake in FrameworkTests (CameraShakeSwingsAndReturns).
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EffectTests
{
	static GUIManager UI { get { return GSingletonMono<GUIManager>.Inst; } }

	static GameObject MainCamera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		return cam;
	}

	// GSlowMotion: after its start delay the time scale drops to INIT_TIMESCALE and doubles back up;
	// at the end the scale it found is restored and it turns itself off. Turned off midway it
	// restores the scale too; turned off before the delay is over it leaves the scale alone.
	[Fact]
	public void SlowMotionDropsAndRestoresTheTimeScale()
	{
		Game.Start();
		Time.timeScale = 0.8f;
		GameObject go = new GameObject("SlowMotion");
		GSlowMotion slow = go.AddComponent<GSlowMotion>();
		List<float> scales = new List<float>();
		Assert.True(Game.Run(() => { scales.Add(Time.timeScale); return false == slow.enabled; }, 900));
		Assert.Equal(0.8f, scales[0]);
		Assert.Contains(0.06f, scales);
		Assert.Contains(0.48f, scales);
		Assert.Contains(1f, scales);
		Assert.Equal(0.8f, Time.timeScale);

		slow.enabled = true;
		Assert.True(Game.Run(() => 0.2f > Time.timeScale, 60));
		slow.enabled = false;
		Assert.Equal(0.8f, Time.timeScale);

		Time.timeScale = 0.5f;
		slow.enabled = true;
		Game.Run(() => false, 3);
		slow.enabled = false;
		Assert.Equal(0.5f, Time.timeScale);
		Game.Run(() => false, 30);
		Assert.Equal(0.5f, Time.timeScale);
		Time.timeScale = 1f;
	}

	// GCameraEvent: Play swaps the main camera for the event camera, whose rig follows the target;
	// the end of the animation brings the main camera back. Play counts: a registered id plays its
	// count and then no more, a rate of 0 never plays, an unknown id always plays, the first
	// registration wins, Release clears them.
	[Fact]
	public void EventCameraStandsInForTheMainCameraAndCountsPlays()
	{
		Game.Start();
		GameObject main = MainCamera();
		GameObject rig = new GameObject("CameraEventRig");
		GameObject ev = new GameObject("CameraEvent");
		ev.transform.SetParent(rig.transform, false);
		ev.AddComponent<Camera>().enabled = false;
		ev.AddComponent<Animator>();
		ev.AddComponent<GCameraEvent>();
		GCameraEvent cameraEvent = GCameraEvent.Inst;
		Assert.NotNull(cameraEvent);
		cameraEvent.Release();
		Assert.False(ev.activeSelf);
		Assert.True(main.activeSelf);

		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(3f, 0f, 4f);
		cameraEvent.Play("Skill", target.transform);
		Assert.True(ev.activeSelf);
		Assert.True(cameraEvent.cameraEvent.enabled);
		Assert.False(main.activeSelf);
		target.transform.position = new Vector3(-2f, 1f, 5f);
		Game.Run(() => false, 2);
		Assert.Equal(target.transform.position, rig.transform.position);
		cameraEvent.SetRenderFlags(GCameraEvent.E_CULLING_MASK.Player_Monster);
		Assert.Equal(LayerMask.GetMask("Player", "Monster", "Default"), cameraEvent.cameraEvent.cullingMask);

		cameraEvent.OnAniStateEnd("Skill");
		Assert.False(ev.activeSelf);
		Assert.True(main.activeSelf);
		Assert.Same(main.GetComponent<Camera>(), Camera.main);

		cameraEvent.SetPlayCount("a", 2, 100);
		cameraEvent.SetPlayCount("a", 9, 100);
		cameraEvent.SetPlayCount("never", 5, 0);
		Assert.True(cameraEvent.AddPlayCount("a"));
		Assert.True(cameraEvent.AddPlayCount("a"));
		Assert.False(cameraEvent.AddPlayCount("a"));
		Assert.False(cameraEvent.AddPlayCount("never"));
		Assert.True(cameraEvent.AddPlayCount("unknown"));
		cameraEvent.Release();
		Assert.True(cameraEvent.AddPlayCount("a"));
		Assert.True(cameraEvent.AddPlayCount("never"));
	}

	// Shake and grayscale in a match, on the play scene's main camera: the rocket's bullet (it has a
	// camera shake time) hitting the local player shakes the camera for that time; the hit kills, the
	// respawn screen comes up and the grayscale moves to 1 at 2 a second (not at once), turned on
	// while above 0; when the wait is over the screen closes itself and the grayscale goes back to 0
	// and off.
	[Fact]
	public void HitShakesTheCameraAndRespawnWaitTurnsTheGrayscaleOnAndOff()
	{
		Game.Match(2);
		GCameraShakeSphere shake = Camera.main.GetComponent<GCameraShakeSphere>();
		GGrayscale gray = Camera.main.GetComponent<GGrayscale>();
		Assert.False(shake.enabled || gray.enabled);
		SAObjectPlayer my = GSingletonMono<SAPlayManager>.Inst.myPlayer;
		SAObjectPlayer enemy = null;
		foreach (SAObjectPlayer p in GSingletonMono<SAPlayManager>.Inst.hashPlayer.Values)
			if (false == SAPlayManager.IsSameTeam(my.index, p.index))
				enemy = p;
		Vector3 from = my.tmCache.position + Vector3.forward * 3f;
		SAObjectBullet.Create(GSingletonMono<SAPlayManager>.Inst.csvMap.rockectBulletID.value, my, from, Vector3.back, 3f, my.tmCache.position,
			enemy.index, SAObject.E_OBJECT.Rocket, 0, my.hp, 0, 0, 0, 0, 0, 0, SACSVSkill.E_TARGET.Both, 0, enemy.team, from);
		int shaking = 0;
		List<float> amounts = new List<float>();
		Assert.True(Game.Run(() => { shaking += shake.enabled ? 1 : 0; amounts.Add(gray.amount); return 1f == gray.amount; }, 120));
		Assert.True(5 < shaking);
		Assert.False(shake.enabled);
		Assert.Equal(0, my.hp);
		SAUIPlayRespawn respawn = UI.Get<SAUIPlayRespawn>();
		Assert.True(respawn.isShow);
		Assert.Contains(amounts, a => 0f < a && a < 1f);
		Assert.True(gray.enabled);

		Assert.True(Game.Run(() => false == respawn.isShow, 30 * 20));
		Assert.Equal(0f, GSingletonMono<SAPlayManager>.Inst.grayscaleTarget);
		Assert.True(Game.Run(() => 0f == gray.amount, 60));
		Game.Run(() => false, 1);
		Assert.False(gray.enabled);
	}

	// GMaterialAni*: alpha runs once to its end (transparent shader on the way, the Normal shader
	// back at 1) and tells the direction it ran; colour reaches its end keeping the alpha; intensity
	// pulses to its far end and back, then stops and gives the material its type back.
	[Fact]
	public void MaterialAnimationsReachTheirEnds()
	{
		Game.Start();
		GameObject go = new GameObject("Mesh");
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.material = new Material(Shader.Find("Standard"));

		GMaterialAniAlpha alpha = go.AddComponent<GMaterialAniAlpha>();
		List<bool> ends = new List<bool>();
		alpha.type = GMaterialAniAlpha.E_TYPE.Once;
		alpha.alphaFrom = 1f;
		alpha.alphaTo = 0f;
		alpha.duration = 0.5f;
		alpha.callback = (IsForward) => ends.Add(IsForward);
		GMaterial material = alpha.material;
		Material mat = renderer.sharedMaterial;
		Assert.True(Game.Run(() => false == alpha.enabled, 60));
		Assert.Equal(0f, mat.color.a);
		Assert.Equal("Custom/Transparent Diffuse", mat.shader.name);
		alpha.PlayReverse();
		Assert.True(Game.Run(() => false == alpha.enabled, 60));
		Assert.Equal(1f, mat.color.a);
		Assert.Equal(GMaterial.E_TYPE.Normal, material.type);
		Assert.Equal("Standard", mat.shader.name);
		Assert.Equal(new List<bool> { true, false }, ends);

		material.color = new Color(1f, 0f, 0f, 0.5f);
		GMaterialAniColor color = go.AddComponent<GMaterialAniColor>();
		color.type = GMaterialAniColor.E_TYPE.Once;
		color.colorFrom = Color.red;
		color.colorTo = Color.blue;
		color.duration = 0.5f;
		Assert.True(Game.Run(() => false == color.enabled, 60));
		Assert.Equal(new Color(0f, 0f, 1f, 0.5f), mat.color);

		GMaterialAniIntensity intensity = go.AddComponent<GMaterialAniIntensity>();
		intensity.intensityFrom = 1f;
		intensity.intensityTo = 3f;
		intensity.duration = 0.3f;
		intensity.Play();
		float top = 0f;
		Assert.True(Game.Run(() => { top = Math.Max(top, mat.GetFloat("_Intensity")); return false == intensity.enabled; }, 60));
		Assert.Equal(3f, top);
		Assert.Equal(1f, mat.GetFloat("_Intensity"));
		Assert.Equal(GMaterial.E_TYPE.Normal, material.type);
	}

	// The Test scene as a developer sets it up (camera, a floor on the Wall layer, an agent
	// with SAObject, a capsule, SANavMeshAgent and Test): a left click on the floor's screen point
	// goes through Physics.Raycast on the Wall mask, and the agent walks there over the frames.
	[Fact]
	public void ClickOnTheWallLayerMovesTheAgentThere()
	{
		Game.Start();
		GameObject cam = MainCamera();
		cam.transform.position = new Vector3(0f, 15f, -10f);
		cam.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Wall");
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

		GameObject agent = new GameObject("Agent");
		agent.AddComponent<Animator>();
		agent.AddComponent<CapsuleCollider>().center = Vector3.up;
		agent.AddComponent<SAObject>();
		SANavMeshAgent nav = agent.AddComponent<SANavMeshAgent>();
		agent.AddComponent<Test>().navMesh = nav;
		Game.Run(() => false, 3);
		Assert.Equal(Vector3.zero, agent.transform.position);

		Vector3 place = new Vector3(4f, 0f, 3f);
		Input.mousePosition = Camera.main.WorldToScreenPoint(place);
		Input.SetMouseButton(0, true);
		Game.Run(() => false, 1);
		Input.SetMouseButton(0, false);
		Assert.False(nav.isDestinationPos);
		Vector3 before = agent.transform.position;
		Game.Run(() => false, 10);
		Assert.True((place - agent.transform.position).magnitude < (place - before).magnitude);
		Assert.True(Game.Run(() => nav.isDestinationPos, 200));
		// The last step of Moving (3.5 a second, 0.02 a frame) may pass the point by up to one step.
		Assert.True((place - agent.transform.position).magnitude <= 0.07f, "agent at " + agent.transform.position);
	}
}
