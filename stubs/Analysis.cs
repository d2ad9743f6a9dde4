// Stand-in for the search engine's analysis namespaces, handing on to Lucene.Net 4.8.
using Lucene.Net.Util;

namespace com.sybeno.Analysis
{
    /// <summary>
    /// Splits text into the terms that are indexed and searched.
    /// </summary>
    public abstract class Analyzer
    {
        internal Lucene.Net.Analysis.Analyzer inner;
    }
}

namespace com.sybeno.Analysis.Standard
{
    /// <summary>
    /// Splits on word boundaries and lowercases every term.
    /// </summary>
    public class StandardAnalyzer : com.sybeno.Analysis.Analyzer
    {
        public StandardAnalyzer()
        {
            inner = new Lucene.Net.Analysis.Standard.StandardAnalyzer(LuceneVersion.LUCENE_48);
        }
    }
}
