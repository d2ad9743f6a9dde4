/*
 * xUnit tests that drive IndexCore through its public calls against an index in a fresh temporary
 * folder for each test instance. The constructor creates the index under dir/index, and Dispose
 * deletes the whole folder. A search gives back the path of a result file, or "" when nothing
 * matched. The result files are read as GBK and sorted, so the checks do not depend on ranking.
 * Commit behaviour is checked by adding with the commit deferred and searching both before and
 * after addIndexCommit.
 */
using System;
using System.IO;
using System.Text;
using com.sybeno.DSELib;
using Xunit;

public class IndexCoreTest : IDisposable
{
    /// <summary>
    /// The Guid name keeps parallel tests and reruns from sharing an index.
    /// </summary>
    private String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private String output;
    private IndexCore index = new IndexCore();

    public IndexCoreTest()
    {
        // search_NameAndContent and searchToFile give back no path, so takeResult finds their
        // results in this folder.
        output = Path.Combine(dir, "output");
        index.create(Path.Combine(dir, "index"));
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    // The full paths in a result file, sorted, since hits come best first.
    private static String[] lines(String resultFile)
    {
        String[] paths = File.ReadAllLines(resultFile, Encoding.GetEncoding("GBK"));
        Array.Sort(paths, StringComparer.Ordinal);
        return paths;
    }

    // The one result file in the output folder, which is then removed.
    private String[] takeResult()
    {
        // Fails unless the search wrote exactly one file; deleting it means the next takeResult
        // sees only the next search's file.
        String resultFile = Assert.Single(Directory.GetFiles(output));
        String[] paths = lines(resultFile);
        File.Delete(resultFile);
        return paths;
    }

    [Fact]
    public void create_reopens_the_index_after_destroy_and_after_an_unclean_exit()
    {
        // GetFiles throws for a missing folder, so this also checks that create made the output
        // folder and left it empty.
        Assert.Empty(Directory.GetFiles(output));
        // The four-argument overload is searched right away without addIndexCommit, so the test
        // expects it to commit by itself.
        index.addIndex("1", "D:\\docs", "a.doc", "budget");
        String oldResult = index.search_Content("budget");
        index.destroy();
        String lockPath = Path.Combine(dir, "index", "write.lock");
        Assert.False(File.Exists(lockPath));

        // Leaves an empty write.lock, as a process ending without closing the writer would, and
        // the next create must still open the index.
        File.WriteAllText(lockPath, "");
        index = new IndexCore();
        index.create(Path.Combine(dir, "index"));
        // The test expects create to remove result files left by earlier searches.
        Assert.False(File.Exists(oldResult));
        Assert.Equal(new[] { "D:\\docs\\a.doc" }, lines(index.search_Content("budget")));
    }

    [Fact]
    public void addIndex_is_found_once_committed()
    {
        index.addIndex("1", "D:\\docs", "a.pdf", "budget", false);
        // A deferred add must stay invisible until the commit.
        Assert.Equal("", index.search_Content("budget"));
        index.addIndexCommit();
        Assert.Equal(new[] { "D:\\docs\\a.pdf" }, lines(index.search_Content("budget")));
        index.addIndex("2", "D:\\docs", "b.pdf", "budget");
        Assert.Equal(new[] { "D:\\docs\\a.pdf", "D:\\docs\\b.pdf" }, lines(index.search_Content("budget")));
    }

    [Fact]
    public void delIndex_removes_the_path_given_in_any_letter_case()
    {
        index.addIndex("1", "D:\\docs", "a.pdf", "budget");
        index.addIndex("2", "D:\\docs", "b.pdf", "budget");
        // A lowercase drive letter and an uppercase folder and file name must still match the
        // stored path.
        index.delIndex("d:\\DOCS\\A.PDF", true);
        Assert.Equal(new[] { "D:\\docs\\b.pdf" }, lines(index.search_Content("budget")));
    }

    [Fact]
    public void optimize_keeps_the_documents_and_cleanIndex_removes_them()
    {
        index.addIndex("1", "D:\\docs", "a.pdf", "budget");
        index.addIndex("2", "D:\\docs", "b.pdf", "budget");
        index.optimize();
        Assert.Equal(2, lines(index.search_Content("budget")).Length);
        index.cleanIndex();
        Assert.Equal("", index.search_Content("budget"));
    }

    [Fact]
    public void search_Content_lists_the_files_holding_the_keyword()
    {
        index.addIndex("1", "D:\\docs", "预算.doc", "Quarterly budgeting report", false);
        index.addIndex("2", "D:\\docs", "notes.txt", "Holiday pictures", false);
        index.addIndexCommit();

        // The keyword is expected to match regardless of case and as the start of the longer word
        // "budgeting". A file name in Chinese characters must come back intact through the GBK
        // result file.
        Assert.Equal(new[] { "D:\\docs\\预算.doc" }, lines(index.search_Content("Budget")));
        Assert.Equal("", index.search_Content("zebra"));
    }

    [Fact]
    public void search_TypeAndContent_keeps_to_the_type_and_to_a_one_letter_disk()
    {
        index.addIndex("1", "D:\\docs", "a.pdf", "budget", false);
        index.addIndex("2", "E:\\docs", "b.pdf", "budget", false);
        index.addIndex("3", "D:\\docs", "c.docx", "budget", false);
        index.addIndexCommit();

        // The disk letter "D" drops E:\docs\b.pdf, and the type argument drops c.docx; "all" lifts
        // only the disk limit.
        Assert.Equal(new[] { "D:\\docs\\a.pdf" }, lines(index.search_TypeAndContent("D", "5", "Budget")));
        Assert.Equal(new[] { "D:\\docs\\a.pdf", "E:\\docs\\b.pdf" }, lines(index.search_TypeAndContent("all", "5", "budget")));
    }

    [Fact]
    public void search_NameAndContent_and_searchToFile_write_a_result_file()
    {
        index.addIndex("1", "D:\\misc", "readme.txt", "nothing here", false);
        index.addIndex("2", "D:\\misc", "b.txt", "see the readme", false);
        index.addIndexCommit();

        // Matches readme.txt by its name and b.txt by its content.
        index.search_NameAndContent("Readme");
        Assert.Equal(new[] { "D:\\misc\\b.txt", "D:\\misc\\readme.txt" }, takeResult());
        // Only b.txt is expected, since readme.txt's content lacks the word.
        index.searchToFile("readme");
        Assert.Equal(new[] { "D:\\misc\\b.txt" }, takeResult());
    }
}
