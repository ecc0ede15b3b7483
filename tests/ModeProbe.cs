using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ModeProbe
{
	readonly ITestOutputHelper m_out;
	public ModeProbe(ITestOutputHelper output) { m_out = output; }
	static SAPlayManager PM { get { return GSingletonMono<SAPlayManager>.Inst; } }

	[Fact]
	public void Probe1()
	{
		Game.Match(1);
		SAMapBlackout map = PM.map as SAMapBlackout;
		m_out.WriteLine("players " + PM.hashPlayer.Count + " time " + GPhotonManager.Inst.timeStamp);
		for (int i = 0; i < 40; i++)
		{
			Game.Run(() => false, 150);
			string s = "t " + GPhotonManager.Inst.timeStamp + " ";
			foreach (var p in PM.hashPlayer) s += p.Key + ":" + p.Value.hp + " ";
			m_out.WriteLine(s);
		}
	}

	[Fact]
	public void Probe3()
	{
		Game.Match(3);
		m_out.WriteLine("players " + PM.hashPlayer.Count + " tut " + GSingletonMono<SATutorialManager>.Inst.isPlay);
		Game.Run(() => false, 300);
	}

	[Fact]
	public void Probe2()
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		Game.Match(2);
		m_out.WriteLine("match took " + sw.Elapsed);
		SAMapAntenna map = PM.map as SAMapAntenna;
		m_out.WriteLine("maps " + UnityEngine.Object.FindObjectsOfType<SAMap>().Length + " antR " + (map.antennaRed != null) + " def " + map.defenceRed.Length + " rocket " + map.rocketRed.Length + " players " + PM.hashPlayer.Count);
		foreach (var d in map.hashDefence) m_out.WriteLine("def " + d.Key + " " + d.Value.team + " obj " + (d.Value.objDefence != null) + " state " + d.Value.state);
		m_out.WriteLine("rocket target " + map.rocketRed[0].tmTargetPos?.Length + " tmPos " + (map.rocketRed[0].tmPos != null) + " cache " + (map.rocketRed[0].tmCache != null));
		Game.Run(() => false, 300);
		m_out.WriteLine("score " + PM.GetScore(PunTeams.Team.blue) + " " + PM.GetScore(PunTeams.Team.red) + " time " + GPhotonManager.Inst.timeStamp + " room " + GPhotonManager.Inst.roomUpdateTimestamp);
		m_out.WriteLine("rocket active " + map.rocketRed[0].activeTimestamp + " enable " + map.rocketRed[0].enableUse);
		foreach (var d in map.hashDefence) m_out.WriteLine("def " + d.Key + " " + d.Value.team + " state " + d.Value.state + " hp " + d.Value.objDefence.hp);
		foreach (var p in PM.hashPlayer) m_out.WriteLine("player " + p.Key + " " + PM.GetTeam(p.Key) + " " + p.Value.tmCache.position + " hp " + p.Value.hp);
	}
}
