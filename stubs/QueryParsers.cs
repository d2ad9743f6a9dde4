// Stand-in for the search engine's query parser namespace, handing on to Lucene.Net 4.8.
using com.sybeno.Analysis;
using com.sybeno.Search;
using Lucene.Net.Util;

namespace com.sybeno.QueryParsers
{
    /// <summary>
    /// Turns a user's query text into a query that looks in each of the given fields.
    /// </summary>
    public class MultiFieldQueryParser
    {
        private Lucene.Net.QueryParsers.Classic.MultiFieldQueryParser inner;

        public MultiFieldQueryParser(string[] fields, Analyzer analyzer)
        {
            inner = new Lucene.Net.QueryParsers.Classic.MultiFieldQueryParser(LuceneVersion.LUCENE_48, fields, analyzer.inner);
        }

        public Query Parse(string text)
        {
            return new Query(inner.Parse(text));
        }
    }
}
