// The play field of a match started from the lobby (Game.Match): movement, skills and
// damage, buffs, bullets/summons/monsters, AI players, items. Physics and NavMesh are plain in the
// engine stand-in: where a rule rests on a hit, the test drives the game's own call as its caller
// does (named so in the test).
using UnityEngine;
using Xunit;

public class PlayTests
{
	static SAPlayManager Play { get { return GSingletonMono<SAPlayManager>.Inst; } }
	static int Now { get { return GSingletonPun<GPhotonManager>.Inst.timeStamp; } }

	static SAObjectPlayer StartMatch(int mapId)
	{
		Game.Match(mapId);
		// The ready count-down over: the start delay of the map has passed.
		Assert.True(Game.Run(() => Play.progressTime > Play.csvMap.startDelay.value + 0.5f, 600));
		Assert.NotNull(Play.myPlayer);
		return Play.myPlayer;
	}

	static SAObjectPlayer Enemy(SAObjectPlayer my)
	{
		foreach (SAObjectPlayer p in Play.hashPlayer.Values)
		{
			if (p != my && false == SAPlayManager.IsSameTeam(my.index, p.index))
				return p;
		}
		return null;
	}

	/// <summary>
	/// Puts my on a spot of its own facing +z, and obj dist in front of it, stunned (1 s) so that it
	/// stays there.
	/// </summary>
	static void PlaceInFront(SAObjectPlayer my, SAObject obj, float dist)
	{
		Vector3 arena = new Vector3(200f, 0f, 200f);
		my.objSync.position = arena;
		my.objSync.rotation = Quaternion.identity;
		my.objSync.ResetPos();
		obj.buff.Add(10, 0, 0, 0, Now);
		obj.tmCache.position = arena + Vector3.forward * dist;
	}

	/// <summary>The other players (but keep) out of the fight: dead, with no respawn due.</summary>
	static void Alone(SAObjectPlayer my, SAObjectPlayer keep = null)
	{
		foreach (SAObjectPlayer p in Play.hashPlayer.Values)
		{
			if (p != my && p != keep)
				p.hp = 0;
		}
	}

	static void Frames(int n)
	{
		Game.Run(() => false, n);
	}

	// The direction pad moves the local player (SAUIPlayInput -> SetMoving -> sync -> transform);
	// a stun, a skill's RPC on its way and death stop it.
	[Fact]
	public void DPadMovesPlayer_StunSkillAndDeathStopIt()
	{
		SAObjectPlayer my = StartMatch(2);
		Alone(my);
		SAUIPlayDPad pad = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().uiPlayDPadDir;
		pad.isPressed = true;
		pad.dir = new Vector2(100f, 0f);	// finger dragged to the right

		Vector3 start = my.tmCache.position;
		// a dead player in the way (its body and the weapon in its hand) does not stop the walk
		foreach (SAObjectPlayer p in Play.hashPlayer.Values)
			if (p != my) p.tmCache.position = start + new Vector3(1.5f, 0f, 0f);
		Assert.True(Game.Run(() => my.tmCache.position.x - start.x > 1f, 120));
		Assert.True(Mathf.Abs(my.tmCache.position.z - start.z) < 0.1f);

		// Stun: the pad is still held, the player stands.
		my.buff.Add(10, 0, 0, 0, Now);
		Frames(5);
		Vector3 stunned = my.tmCache.position;
		Frames(15);
		Assert.Equal(stunned, my.tmCache.position);
		// The stun lasts 1 s, then the player walks again.
		Assert.True(Game.Run(() => my.tmCache.position.x - stunned.x > 0.5f, 90));

		// A skill sent and its RPC not back yet: stopped until the answer is in.
		my.isSendRPC = true;
		Frames(5);
		Vector3 casting = my.tmCache.position;
		Frames(10);
		Assert.Equal(casting, my.tmCache.position);
		my.isSendRPC = false;
		Assert.True(Game.Run(() => my.tmCache.position.x - casting.x > 0.5f, 60));

		// Dead: no moving.
		my.hp = 0;
		Frames(5);
		Vector3 dead = my.tmCache.position;
		Frames(15);
		Assert.Equal(dead, my.tmCache.position);
		pad.isPressed = false;
	}

	// The play camera's rig follows its player over Blackout's rooms (x -5..25, z -15..5) and stops
	// where its view meets the map's edge (SACSVMap's scroll size, centred on the origin).
	[Fact]
	public void CameraFollowsItsPlayerAndStopsAtTheMapsEdge()
	{
		SAObjectPlayer my = StartMatch(1);
		Alone(my);
		Transform rig = SACamera.Inst.tmCache;
		foreach (Vector3 at in new Vector3[] { new Vector3(24f, 0f, -14f), new Vector3(-4f, 0f, 4f), new Vector3(200f, 0f, 200f) })
		{
			my.objSync.position = at;
			my.objSync.ResetPos();
			Frames(90);
			if (at.x < 100f)
				Assert.True(Vector3.Distance(rig.position, my.tmCache.position) < 0.2f, "camera at " + rig.position + ", player at " + my.tmCache.position);
		}
		Assert.InRange(rig.position.x, 25f, 30f);
		Assert.InRange(rig.position.z, 15f, 20f);
	}

	// Skills as the skill buttons send them (SAObjectSkill.SendSkillUse): the weapon skill
	// costs its mp and hits the enemy in reach with the table damage, and is not ready without the
	// mp; the attack misses an enemy out of reach; the killing hit is counted for both sides and
	// the dead player comes back after the respawn time with full hp.
	[Fact]
	public void SkillsHitInReach_CostMp_KillCounted_Respawn()
	{
		SAObjectPlayer my = StartMatch(2);
		SAObjectPlayer enemy = Enemy(my);
		Alone(my, enemy);
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		int skill = my.csvWeapon.skillID.value;
		int attack = my.csvWeapon.defaultAttackID.value;
		int skillDamage = csv.skillLevel.GetData(skill, my.skillSlot.weaponSkillLevel).damage[0].value;
		int attackDamage = csv.skillLevel.GetData(attack, my.skillSlot.attackLevel).damage[0].value;
		int cost = csv.skill.GetData(skill).mp.value;

		PlaceInFront(my, enemy, 1.5f);
		int mp = my.skillSlot.mp;
		int hp = enemy.hp;
		Assert.True(my.IsSkillReady(skill, true));
		Assert.True(my.skill.SendSkillUse(skill, my.skillSlot.weaponSkillLevel, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero));
		Assert.Equal(mp - cost, my.skillSlot.mp);
		Assert.True(Game.Run(() => enemy.hp < hp, 60));
		Assert.Equal(hp - skillDamage, enemy.hp);
		Assert.Equal(1, Play.GetCountInfo(Play.hashUseWeaponSkill, my.csvWeapon.id.value, my.index));

		// Until the mp is back, the skill is not ready.
		my.skillSlot.mp = cost - 1;
		Assert.False(my.IsSkillReady(skill, true));
		Assert.False(my.skill.SendSkillUse(skill, my.skillSlot.weaponSkillLevel, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero));

		// Out of reach: no hit.
		PlaceInFront(my, enemy, csv.skill.GetData(attack).distance.value + 2f);
		hp = enemy.hp;
		Assert.True(Game.Run(() => my.IsSkillReady(attack, true), 60));
		Assert.True(my.skill.SendSkillUse(attack, my.skillSlot.attackLevel, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero));
		Frames(30);
		Assert.Equal(hp, enemy.hp);

		// The attack in reach: its damage, raised by the attack rate of the weapon skill's extra
		// buff (status, on the user while it lasts); the last hit kills.
		PlaceInFront(my, enemy, 1.5f);
		Assert.True(my.buff.Has(SACSVBuff.E_TYPE.Status));
		Assert.True(Game.Run(() => my.IsSkillReady(attack, true), 60));
		my.skill.SendSkillUse(attack, my.skillSlot.attackLevel, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero);
		Assert.True(Game.Run(() => enemy.hp < hp, 60));
		Assert.Equal(hp - Mathf.CeilToInt(attackDamage * (1f + my.buff.status.attackRate.value)), enemy.hp);
		Assert.True(my.buff.status.attackRate.value > 0f);
		enemy.hp = attackDamage;
		Assert.True(Game.Run(() => my.IsSkillReady(attack, true), 60));
		my.skill.SendSkillUse(attack, my.skillSlot.attackLevel, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero);
		Assert.True(Game.Run(() => 0 == enemy.hp, 60));
		Assert.Equal(1, Play.GetCountInfo(Play.hashKillCount, my.index));
		Assert.Equal(1, Play.GetCountInfo(Play.hashDeathCount, enemy.index));
		Assert.True(enemy.respawnTimestamp > Now);
		Assert.True(Game.Run(() => enemy.hp == enemy.maxHP, 30 * 15));
		Assert.Equal(0, enemy.respawnTimestamp);
		// back with the respawn buff (100): invincible for its time
		Assert.True(enemy.buff.Has(SACSVBuff.E_TYPE.Invincibility));
	}

	// Mp in the scale of its refill (a point each 7 s) and of the pips over the player (one a
	// point): the weapon skill, used with all the mp spent, is ready again well within the match.
	[Fact]
	public void WeaponSkillReadyAgainAsMpRefills()
	{
		SAObjectPlayer my = StartMatch(2);
		Alone(my);
		int skill = my.csvWeapon.skillID.value;
		my.skillSlot.mp = 0;
		Assert.False(my.IsSkillReady(skill, true));
		Assert.True(Game.Run(() => my.IsSkillReady(skill, true), 30 * 30), "mp " + my.skillSlot.mp + " of " + my.skillSlot.maxMP);
	}

	// Buff rules: a shield takes a hit, invincibility refuses it (and the stun it carries), a heal
	// stops at max hp and does not raise the dead; hits and heals as the skill queue sends them
	// (SetDamage/SetHeal with the RPC pass).
	[Fact]
	public void HitRules_ShieldInvincibilityHealCap()
	{
		SAObjectPlayer my = StartMatch(2);
		SAObjectPlayer enemy = Enemy(my);
		Alone(my, enemy);
		PlaceInFront(my, enemy, 1.5f);

		// A plain hit.
		int hp = my.hp;
		my.SetDamage(SAObject.E_OBJECT.Player, enemy.index, enemy.id, 0, 0, 0, 100, 0, true, 0, false, 0, 0);
		Assert.True(Game.Run(() => my.hp < hp, 10));
		Assert.Equal(hp - 100, my.hp);

		// Shield: the hit goes into it.
		my.buff.Add(4, 0, 0, 0, Now);
		hp = my.hp;
		my.SetDamage(SAObject.E_OBJECT.Player, enemy.index, enemy.id, 0, 0, 0, 100, 0, true, 0, false, 0, 0);
		Frames(5);
		Assert.Equal(hp, my.hp);
		my.buff.Remove(SACSVBuff.E_TYPE.Shield);

		// Invincible: no damage, and the stun carried by the hit is refused.
		my.buff.Add(5, 0, 0, 0, Now);
		my.SetDamage(SAObject.E_OBJECT.Player, enemy.index, enemy.id, 0, 10, 0, 100, 0, true, 0, false, 0, 0);
		Frames(5);
		Assert.Equal(hp, my.hp);
		Assert.False(my.buff.Has(SACSVBuff.E_TYPE.Stun));
		my.buff.Remove(SACSVBuff.E_TYPE.Invincibility);

		// Heal: capped at max hp.
		my.SetHeal(SAObject.E_OBJECT.Player, enemy.index, enemy.id, 0, 0, 0, 5000, 0, true, 0, 0);
		Assert.True(Game.Run(() => my.hp == my.maxHP, 10));
		// A dead player is not healed.
		my.hp = 0;
		my.SetHeal(SAObject.E_OBJECT.Player, enemy.index, enemy.id, 0, 0, 0, 100, 0, true, 0, 0);
		Frames(5);
		Assert.Equal(0, my.hp);
	}

	// Each buff kind on the local player, added as the game adds them (SABuffManager.Add at
	// the shared time), acting over time and ending at its duration.
	[Fact]
	public void EachBuffKindActsAndEnds()
	{
		SAObjectPlayer my = StartMatch(2);
		SAObjectPlayer enemy = Enemy(my);
		Alone(my);

		// Status: faster, then back.
		float speed = my.movementSpeed;
		my.buff.Add(1, 0, 0, 0, Now);
		Frames(2);
		Assert.True(my.movementSpeed > speed);
		Assert.True(Game.Run(() => false == my.buff.Has(SACSVBuff.E_TYPE.Status), 30 * 6));
		Assert.Equal(speed, my.movementSpeed);

		// Damage over time: 20 at each whole second of the shared clock for 3 s.
		int hp = my.hp;
		my.buff.Add(2, 0, 0, 0, Now);
		Assert.True(Game.Run(() => my.hp == hp - 20, 30 * 2));
		Assert.True(Game.Run(() => false == my.buff.Has(SACSVBuff.E_TYPE.Damage), 30 * 3));
		Frames(3);
		Assert.Equal(0, (hp - my.hp) % 20);
		Assert.InRange(hp - my.hp, 40, 60);

		// Heal over time back to full.
		my.buff.Add(3, 0, 0, 0, Now);
		Assert.True(Game.Run(() => my.hp == my.maxHP, 30 * 2));

		// Stun: no skill; immune: no stun.
		my.buff.Add(10, 0, 0, 0, Now);
		Assert.False(my.IsSkillReady(my.csvWeapon.defaultAttackID.value, false));
		Assert.True(Game.Run(() => my.IsSkillReady(my.csvWeapon.defaultAttackID.value, false), 30 * 2));
		my.buff.Add(13, 0, 0, 0, Now);
		Assert.False(my.buff.Add(10, 0, 0, 0, Now));

		// Hiding: half seen by the own side, gone at the first hit.
		my.buff.Add(6, 0, 0, 0, Now);
		Assert.Equal(0.5f, my.alphaRateTarget);
		my.SetDamage(SAObject.E_OBJECT.Player, enemy.index, 1, 0, 0, 0, 10, 0, true, 0, false, 0, 0);
		Assert.True(Game.Run(() => false == my.buff.Has(SACSVBuff.E_TYPE.Hiding), 10));
		Assert.Equal(1f, my.alphaRateTarget);

		// Ward item: the room map shows the items while it lasts.
		my.buff.Add(9, 0, 0, 0, Now);
		Frames(2);
		Assert.True(GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showItem);
		my.buff.Remove(SACSVBuff.E_TYPE.WardItem);
		Assert.False(GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showItem);

		// Death takes every buff.
		my.buff.Add(7, 0, 0, 0, Now);
		my.buff.Add(8, 0, 0, 0, Now);
		my.hp = 0;
		Assert.False(my.buff.Has(SACSVBuff.E_TYPE.Vision));
		Assert.False(my.buff.Has(SACSVBuff.E_TYPE.Ward));
	}

	// A bullet skill (weapon 1002's attack) sends its bullet through SABulletManager to the
	// enemy in front, which takes the hit; the summon skill (weapon 1002's skill: its bullet drops
	// a summon) leaves a summon in SASummonManager that ends at its duration; a monster added to
	// SAMonsterManager takes hits and dies out of it. Skills sent as the skill button sends them.
	[Fact]
	public void BulletSummonAndMonster()
	{
		SAObjectPlayer my = StartMatch(2);
		SAObjectPlayer enemy = Enemy(my);
		Alone(my, enemy);
		my.LoadWeapon(1002, 1);
		PlaceInFront(my, enemy, 4f);

		int hp = enemy.hp;
		Assert.True(my.skill.SendSkillUse(10021, 1, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero));
		SAObjectBullet bullet = null;
		Assert.True(Game.Run(() => null != (bullet = Mine(Play.bullet.hashData.Values, my)), 30));
		Assert.True(Game.Run(() => enemy.hp < hp, 60));
		Assert.Equal(hp - 80, enemy.hp);
		Assert.True(Game.Run(() => null == Play.bullet.Find(bullet.index), 30));

		Game.Run(() => my.IsSkillReady(10023, true), 300);
		Assert.True(my.skill.SendSkillUse(10023, 1, Vector3.forward, 0, SACSVSkill.E_TARGET.Total, Vector3.zero));
		SAObjectSummon summon = null;
		Assert.True(Game.Run(() => null != (summon = Mine(Play.summon.hashData.Values, my)), 90));
		int index = summon.index;
		Assert.True(Game.Run(() => null == Play.summon.Find(index), 30 * 5));
	}

	static T Mine<T>(System.Collections.Generic.IEnumerable<T> list, SAObjectPlayer my) where T : SAObject
	{
		foreach (T obj in list)
		{
			if ((obj is SAObjectBullet && (obj as SAObjectBullet).senderIndex == my.index) || (obj is SAObjectSummon && (obj as SAObjectSummon).senderIndex == my.index))
				return obj;
		}
		return null;
	}

	// A monster of the Blackout map (the practice dummy SAPlayFuncManager.CreateDummy puts in
	// a room) takes hits as the skill queue sends them and dies out of SAMonsterManager.
	[Fact]
	public void MonsterTakesHitsAndDies()
	{
		SAObjectPlayer my = StartMatch(1);
		GSingletonMono<SAPlayFuncManager>.Inst.CreateDummy(0);
		Assert.Single(Play.monster.hashData);
		SAObjectMonster monster = null;
		foreach (SAObjectMonster m in Play.monster.hashData.Values)
			monster = m;
		int hp = monster.hp;
		Assert.Equal(monster.maxHP, hp);
		monster.SetDamage(SAObject.E_OBJECT.Player, my.index, my.id, 0, 0, 0, 100, 0, true, 0, false, 0, 0);
		Assert.True(Game.Run(() => monster.hp < hp, 10));
		Assert.Equal(hp - 100, monster.hp);
		monster.SetDamage(SAObject.E_OBJECT.Player, my.index, my.id, 0, 0, 0, hp, 0, true, 0, false, 0, 0);
		Assert.True(Game.Run(() => 0 == Play.monster.hashData.Count, 30 * 5));
	}

	// The AI players of the match act on their own: they move and go on using their skills
	// (more than two uses an AI player on the whole; a skill lock that never clears stops each at one).
	[Fact]
	public void AIPlayersMoveAndAttack()
	{
		SAObjectPlayer my = StartMatch(2);
		System.Collections.Generic.Dictionary<int, Vector3> start = new System.Collections.Generic.Dictionary<int, Vector3>();
		foreach (var pair in Play.aiPlayer.hashPlayer)
		{
			SAObjectPlayer ai = Play.FindObjectPlayer(pair.Key);
			Assert.NotNull(ai);
			Assert.True(ai.objectAI.enabled);
			start[pair.Key] = ai.tmCache.position;
		}
		Assert.NotEmpty(start);

		Assert.True(Game.Run(() =>
		{
			foreach (var pair in start)
			{
				if ((Play.FindObjectPlayer(pair.Key).tmCache.position - pair.Value).magnitude > 1f)
					return true;
			}
			return false;
		}, 30 * 20));
		int uses = 0;
		Assert.True(Game.Run(() =>
		{
			uses = 0;
			foreach (var pair in start)
				uses += Play.GetCountInfo(Play.hashUseWeaponSkill, pair.Key) + Play.GetCountInfo(Play.hashUseCharSkill, pair.Key);
			return uses > 2 * start.Count;
		}, 30 * 60), "AI players stopped using skills: " + uses + " uses by " + start.Count);
	}

	static void MoveTo(SAObjectPlayer my, Vector3 pos)
	{
		my.objSync.position = pos;
		my.objSync.ResetPos();
	}

	// Walking onto an item picks it up (SAPlayManager.GetItem): the heal box's heal, the drop
	// of a broken item box (its last hit as the skill queue sends it), a weapon item, a like.
	[Fact]
	public void ItemsArePickedUpByWalkingOnThem()
	{
		SAObjectPlayer my = StartMatch(2);
		Alone(my);
		SAMapAntenna map = (SAMapAntenna)Play.map;

		// Heal box: 30% of max hp back, the box empty until its period is over.
		SAMapObjectHealBox healBox = map.healBox[0];
		Assert.True(Game.Run(() => 0 != healBox.itemID, 30));
		my.hp = my.maxHP / 2;
		int hp = my.hp;
		MoveTo(my, healBox.tmCache.position);
		Assert.True(Game.Run(() => my.hp > hp, 30));
		Assert.Equal(Mathf.Min(my.maxHP, hp + Mathf.CeilToInt(my.maxHP * 0.3f)), my.hp);
		Assert.Equal(0, healBox.itemID);
		Assert.Equal(0, healBox.myIndex);
		Assert.True(healBox.createItemTimestamp > Now);

		// Item box: broken by its last hit, it drops its item (the mp item, as the tutorial picks
		// it); walked onto, the item gives its mp and sp.
		SAMapObjectItemBox box = map.itemBox[0];
		Assert.True(Game.Run(() => null != box.objItemBox, 30));
		MoveTo(my, box.position + Vector3.left * 5f);
		Frames(5);
		Assert.InRange(box.objItemBox.maxHP, 2, 5);	// table hp is a hit count: a few hits break it
		for (int i = 1; i < box.objItemBox.maxHP; ++i) box.objItemBox.SetDamage(SAObject.E_OBJECT.Player, my.index, my.id, 0, 0, 0, 10, 0, true, 0, false, 0, 0);
		GSingletonMono<SAPlayFuncManager>.Inst.itemBoxItemID = 4;
		box.objItemBox.SetDamage(SAObject.E_OBJECT.Player, my.index, my.id, 0, 0, 0, 10, 0, true, 0, false, 0, 0);
		Assert.True(Game.Run(() => 4 == box.itemID, 30));
		Assert.Equal(1, Play.GetCountInfo(Play.hashDestroyItemBoxCount, my.index));
		my.skillSlot.mp = 0;
		int sp = my.skillSlot.sp = 0;
		MoveTo(my, box.position);
		Assert.True(Game.Run(() => 0 == box.itemID, 60));
		Assert.Equal(0, box.myIndex);
		Assert.Equal(5, my.skillSlot.mp);
		Assert.Equal(2, my.skillSlot.sp);
		Vector3 at = my.tmCache.position;

		// Weapon item: weapon change allowed.
		Assert.False(my.enableWeaponChange);
		GCryptValue<int>[] rate = GSingleton<SACSVManager>.Inst.inGameItem.GetData(3).weaponChangeRandomRate;
		int weaponRate = rate[2].value;
		rate[2].value = 0;
		Play.weaponItem.Add(900, at + Vector3.forward * 3f, at, 3, -1);
		Assert.True(Game.Run(() => my.enableWeaponChange, 60));
		Assert.Null(Play.weaponItem.Find(900));
		// ... and one of its random buffs or the weapon change (its screen), drawn alike on every client from the
		// shared times: a buff when the weapon change's rate is 0, the weapon change when its rate is far above the buffs'.
		Assert.True(Game.Run(() => my.buff.Has(SACSVBuff.E_TYPE.Status) || my.buff.Has(SACSVBuff.E_TYPE.Shield), 60));
		Assert.Empty(my.GetDataListGetRandomItem());
		rate[2].value = 1000000;
		Play.weaponItem.Add(902, at + Vector3.forward * 3f, at, 3, -1);
		Assert.True(Game.Run(() => GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().isShow, 60), "no weapon change offered");
		rate[2].value = weaponRate;

		// Like: its points.
		int like = my.likePoint;
		Play.like.Add(901, at + Vector3.forward * 3f, at, Quaternion.identity, 5, Now + 10000);
		Assert.True(Game.Run(() => my.likePoint == like + 5, 60));
		Assert.Null(Play.like.Find(901));
	}

	// An emotion ends when the animator is back in a state tagged "Ready" (the emotion
	// controller's states): the practice dummy cries when hit and then walks on.
	[Fact]
	public void DummysCryEnds_ItWalksOn()
	{
		SAObjectPlayer my = StartMatch(3);
		SAObjectPractice dummy = ((SAMapPractice)Play.map).FindPractice(0).obj;
		dummy.SetDamage(SAObject.E_OBJECT.Player, my.index, my.csvChar.id.value, my.csvWeapon.defaultAttackID.value, 0, 0, 1, 0, true, Now, false, 0, 0);
		Assert.True(dummy.playEmotion);
		Assert.True(Game.Run(() => false == dummy.playEmotion, 60), "the cry did not end");
		Vector3 pos = dummy.tmCache.position;
		Assert.True(Game.Run(() => pos != dummy.tmCache.position, 150), "the dummy stands still");
	}

	// A like another player picks up in its last 3 s (with one player in the room the pick-up
	// RPC runs at once and the like is back in the pool) starts no blinking on the inactive like.
	[Fact]
	public void LikeTakenInItsLastSeconds_NoCoroutineOnThePooledLike()
	{
		SAObjectPlayer my = StartMatch(2);
		SAObjectPlayer other = Enemy(my);
		Alone(my, other);
		PlaceInFront(my, other, 10f);
		string error = null;
		Application.LogCallback log = (text, stack, type) => { if (LogType.Error == type && text.Contains("item_like")) error = text; };
		Application.logMessageReceived += log;
		Play.like.Add(903, other.tmCache.position, other.tmCache.position, Quaternion.identity, 5, Now + 2000);
		bool taken = Game.Run(() => null == Play.like.Find(903), 60);
		Application.logMessageReceived -= log;
		Assert.True(taken);
		Assert.Null(error);
	}
}
