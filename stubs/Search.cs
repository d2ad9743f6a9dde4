// Stand-in for the search engine's search namespace, handing on to Lucene.Net 4.8.
using System;
using com.sybeno.Documents;
using com.sybeno.Index;
using Lucene.Net.Store;

namespace com.sybeno.Search
{
    public class Query
    {
        internal Lucene.Net.Search.Query inner;

        internal Query(Lucene.Net.Search.Query query)
        {
            inner = query;
        }
    }

    /// <summary>
    /// Matches the documents that hold the term exactly.
    /// </summary>
    public class TermQuery : Query
    {
        public TermQuery(Term term) : base(new Lucene.Net.Search.TermQuery(term.inner)) { }
    }

    /// <summary>
    /// Matches the terms that fit the pattern, where '*' stands for any text and '?' for one
    /// character.
    /// </summary>
    public class WildcardQuery : Query
    {
        public WildcardQuery(Term term) : base(new Lucene.Net.Search.WildcardQuery(term.inner)) { }
    }

    public class BooleanClause
    {
        public enum Occur { MUST, SHOULD }
    }

    public class BooleanQuery : Query
    {
        public BooleanQuery() : base(new Lucene.Net.Search.BooleanQuery()) { }

        public void Add(Query query, BooleanClause.Occur occur)
        {
            ((Lucene.Net.Search.BooleanQuery)inner).Add(query.inner,
                occur == BooleanClause.Occur.MUST ? Lucene.Net.Search.Occur.MUST : Lucene.Net.Search.Occur.SHOULD);
        }
    }

    /// <summary>
    /// Searches what the index in the folder held when the searcher was made.
    /// </summary>
    public class IndexSearcher
    {
        private Lucene.Net.Index.DirectoryReader reader;
        private Lucene.Net.Search.IndexSearcher inner;

        public IndexSearcher(string path)
        {
            reader = Lucene.Net.Index.DirectoryReader.Open(FSDirectory.Open(path));
            inner = new Lucene.Net.Search.IndexSearcher(reader);
        }

        /// <summary>
        /// Gives every matching document, best first.
        /// </summary>
        public Hits Search(Query query)
        {
            return new Hits(inner, inner.Search(query.inner, Math.Max(1, reader.MaxDoc)).ScoreDocs);
        }

        public void Close()
        {
            reader.Dispose();
        }
    }

    public class Hits
    {
        private Lucene.Net.Search.IndexSearcher searcher;
        private Lucene.Net.Search.ScoreDoc[] scoreDocs;

        internal Hits(Lucene.Net.Search.IndexSearcher searcher, Lucene.Net.Search.ScoreDoc[] scoreDocs)
        {
            this.searcher = searcher;
            this.scoreDocs = scoreDocs;
        }

        public int Length()
        {
            return scoreDocs.Length;
        }

        public Document Doc(int n)
        {
            return new Document(searcher.Doc(scoreDocs[n].Doc));
        }
    }
}
