using System;
using System.Collections.Generic;
using Xunit;

public class TableTests
{
	// Every table loads through SACSVManager and answers its look-ups from the rows.
	[Fact]
	public void TablesLoadAndAnswerLookUps()
	{
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		int guard = 0;
		while (csv.csv.Load() && ++guard < 100) { }
		Assert.True(guard < 100);
		Assert.Equal("ScenePractice", csv.map.GetData(3).scene.value);
		Assert.Equal(2, csv.arenaGrade.GetGradeLevel(600));
		Assert.Equal(1001, csv.weapon.GetData(1001).id.value);
	}

	// Config by key, user level from total exp, arena grade from points: the boundaries of each scan.
	[Fact]
	public void LevelAndGradeLookUpsStopAtTheRowBoundary()
	{
		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		Assert.Equal(10f, csv.config.GetData(SACSVConfig.E_TYPE.CRITERIA_MIN));
		Assert.Equal(6f, csv.config.GetData(SACSVConfig.E_TYPE.CASH_PER_MIN));

		SACSVUserLevel level = csv.userLevel;
		Assert.Equal(1, level.GetLevel(0));
		Assert.Equal(1, level.GetLevel(99));
		Assert.Equal(2, level.GetLevel(100));
		Assert.Equal(3, level.GetLevel(300));
		Assert.Equal(level.maxLevel, level.GetLevel(int.MaxValue));
		// need_exp is the exp from a level's total_exp to the next level's, as the exp bars divide by it
		for (int i = 1; i < level.maxLevel; ++i)
		{
			int next = level.GetData(i).totalExp.value + level.GetData(i).needExp.value;
			Assert.Equal(i, level.GetLevel(next - 1));
			Assert.Equal(i + 1, level.GetLevel(next));
		}

		SACSVArenaGrade grade = csv.arenaGrade;
		Assert.Equal(1, grade.GetGradeLevel(0));
		Assert.Equal(1, grade.GetGradeLevel(499));
		Assert.Equal(2, grade.GetGradeLevel(500));
		Assert.Equal(3, grade.GetGradeLevel(1500));
		Assert.Equal(grade.GetGradeLevel(int.MaxValue), grade.GetGradeLevel(int.MaxValue - 1));
	}

	// Config rows: "json" rows are skipped, a row whose value does not parse is dropped alone,
	// a later row of the same name wins, and a name never loaded reads 0.
	[Fact]
	public void ConfigSkipsJsonAndBadRows()
	{
		SACSVConfig config = new SACSVConfig();
		config.LoadString("type,name,value\nfloat,CRITERIA_MIN,3\njson,CASH_PER_MIN,\"{\"\"a\"\":1}\"\nfloat,SETUP_GOLD,lots\nfloat,CRITERIA_MIN,4\n");
		Assert.Equal(4f, config.GetData(SACSVConfig.E_TYPE.CRITERIA_MIN));
		Assert.Equal(0f, config.GetData(SACSVConfig.E_TYPE.CASH_PER_MIN));
		Assert.Equal(0f, config.GetData(SACSVConfig.E_TYPE.SETUP_GOLD));
	}

	// A random quest comes only from quests at or below the player's grade; a weapon-skill quest
	// targets a weapon the player owns.
	[Fact]
	public void RandomQuestHonoursGradeAndOwnedWeapon()
	{
		Game.Start();
		GSingletonMono<SAUserManager>.Inst.SetWeaponLevelUp(1001, 1);
		SACSVQuest quest = new SACSVQuest();
		quest.LoadString("id,limit_arena_grade,target_mode,target_type,target_count1\n"
			+ "7,1,0,UseWeaponSkill,3\n"
			+ "8,2,0,Kill,5\n");
		for (int i = 0; i < 20; ++i)
		{
			int target;
			Assert.Equal(7, quest.GetDataRandom(1, out target));
			Assert.Equal(1001, target);
		}
		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < 50; ++i)
		{
			int target;
			seen.Add(quest.GetDataRandom(2, out target));
		}
		Assert.Equal(new HashSet<int> { 7, 8 }, seen);
	}

	// AI names: each name is handed out once per MakeTable, and the same seed over the same list
	// gives the same name.
	[Fact]
	public void AINamesAreDrawnWithoutRepeat()
	{
		SACSVAIPlayerName names = GSingleton<SACSVManager>.Inst.aiPlayerName;
		names.MakeTable();
		string first = names.GetData(42);
		names.MakeTable();
		Assert.Equal(first, names.GetData(42));
		HashSet<string> drawn = new HashSet<string> { first };
		for (int i = 0; i < 5; ++i)
		{
			Assert.True(drawn.Add(names.GetData(42)));
		}
	}

	// The CSV format: quoted fields keep commas, line breaks and doubled quotes; enums read by name
	// or number; a blank cell is 0; a cell that is not a number throws, naming the row.
	[Fact]
	public void ParserFormatRules()
	{
		SACSVAIPlayerName names = new SACSVAIPlayerName();
		names.LoadString("name\n\"Bot, \"\"Quoted\"\"\nLine\"\n\nPlain\n");
		names.MakeTable();
		List<string> got = new List<string> { names.GetData(1), names.GetData(1) };
		got.Sort(StringComparer.Ordinal);
		Assert.Equal(new List<string> { "Bot, \"Quoted\"\nLine", "Plain" }, got);

		SACSVQuest quest = new SACSVQuest();
		quest.LoadString("id,limit_arena_grade,target_type,target_count1\n1,,Kill,\n2,3,4,7\n");
		Assert.Equal(SACSVQuest.E_TARGET_TYPE.Kill, quest.GetData(1).targetType.value);
		Assert.Equal(SACSVQuest.E_TARGET_TYPE.Kill, quest.GetData(2).targetType.value);
		Assert.Equal(0, quest.GetData(1).limitArenaGrade.value);
		Assert.Equal(0, quest.GetData(1).targetCount[0].value);
		Assert.Equal(7, quest.GetData(2).targetCount[0].value);

		SACSVUserLevel level = new SACSVUserLevel();
		FormatException e = Assert.Throws<FormatException>(() => level.LoadString("level,total_exp\n1,0\n2,1O0\n"));
		Assert.Contains("row 3", e.Message);
	}
}
