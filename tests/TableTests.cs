using Xunit;

public class TableTests
{
	// J43: every table loads through SACSVManager and answers its look-ups from the rows.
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
}
