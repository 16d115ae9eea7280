/*
 * Checks that reading a missing first key through the indexer adds an empty inner table, while
 * ContainsKey adds nothing; after reading "Space" the table therefore holds two entries.
 */
using Xunit;

public class MultiKeyDictionaryTests
{
    [Fact]
    public void ReadingAMissingKeyAddsAnEmptyTableButAskingDoesNot()
    {
        var table = new MultiKeyDictionary<string, int, float>();
        Assert.False(table.ContainsKey("Track", 400));
        Assert.Empty(table);

        table["Track"][400] = 61.5f;
        Assert.True(table.ContainsKey("Track", 400));
        Assert.False(table.ContainsKey("Track", 800));
        Assert.Equal(61.5f, table["Track"][400]);

        Assert.Empty(table["Space"]);
        Assert.Equal(2, table.Count);
    }
}
