using System;
using System.IO;
using System.Text;
using com.sybeno.DSELib;
using Xunit;

public class IndexCoreTest : IDisposable
{
    private String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private IndexCore index = new IndexCore();

    public IndexCoreTest()
    {
        index.create(Path.Combine(dir, "index"));
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    private static String[] lines(String resultFile)
    {
        return File.ReadAllLines(resultFile, Encoding.GetEncoding("GBK"));
    }

    [Fact]
    public void search_Content_lists_the_files_holding_the_keyword()
    {
        index.addIndex("1", "D:\\docs", "预算.doc", "Quarterly budget report", false);
        index.addIndex("2", "D:\\docs", "notes.txt", "Holiday pictures", false);
        index.addIndexCommit();

        Assert.Equal(new[] { "D:\\docs\\预算.doc" }, lines(index.search_Content("budget")));
        index.destroy();
    }
}
