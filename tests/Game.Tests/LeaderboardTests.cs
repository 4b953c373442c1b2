using System.Collections;
using System.Linq;
using Xunit;

// Issue 14: the leaderboard's rows (DataGrid's comparers).
public class LeaderboardTests
{
	static string Order(ArrayList rows, IComparer comparer)
	{
		rows.Sort(comparer);
		return string.Join(" ", rows.Cast<DataGrid.RowEntry>().Select(r => r.name));
	}

	[Fact]
	public void RowsSortByRankOrByNameIgnoringCaseEitherWay()
	{
		ArrayList rows = new ArrayList();
		foreach (var r in new[] { new { name = "bob", rank = 3 }, new { name = "Al", rank = 1 }, new { name = "carl", rank = 2 }, new { name = "Dee", rank = 12 } })
			rows.Add(new DataGrid.RowEntry { name = r.name, rank = r.rank });
		Assert.Equal("Al carl bob Dee", Order(rows, new DataGrid.RankCompararer()));
		Assert.Equal("Dee bob carl Al", Order(rows, new DataGrid.RankCompararer { Ascending = false }));
		Assert.Equal("Al bob carl Dee", Order(rows, new DataGrid.NameCompararer()));
		Assert.Equal("Dee carl bob Al", Order(rows, new DataGrid.NameCompararer { Ascending = false }));
	}
}
