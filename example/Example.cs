/*
 * Builds an index in the folder named by the first argument from the files listed after the
 * keyword, then prints the lines of the result file for the keyword, read as GBK. Each file is
 * added with its commit deferred, and a single commit follows the loop.
 */
using System;
using System.IO;
using System.Text;
using com.sybeno.DSELib;

// Example.exe <indexDir> <keyword> <file>...
// Indexes the files, then lists those whose text holds the keyword.
class Example
{
    static void Main(string[] args)
    {
        IndexCore index = new IndexCore();
        index.create(args[0]);
        // Starts at 2 because args[0] is the index folder and args[1] the keyword; the loop
        // counter also serves as the document id.
        for (int i = 2; i < args.Length; i++)
        {
            String file = Path.GetFullPath(args[i]);
            index.addIndex(i.ToString(), Path.GetDirectoryName(file), Path.GetFileName(file), File.ReadAllText(file), false);
        }
        index.addIndexCommit();
        String resultFile = index.search_Content(args[1]);
        // An empty string means nothing matched, so no result file is read.
        if (resultFile == "")
        {
            Console.WriteLine("Nothing matched " + args[1]);
        }
        else
        {
            Console.WriteLine("Result file: " + resultFile);
            foreach (String line in File.ReadAllLines(resultFile, Encoding.GetEncoding("GBK")))
            {
                Console.WriteLine(line);
            }
        }
        index.destroy();
    }
}
