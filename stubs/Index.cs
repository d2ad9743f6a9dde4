// Stand-in for the search engine's index namespace, handing on to Lucene.Net 4.8.
using com.sybeno.Analysis;
using com.sybeno.Documents;
using com.sybeno.Search;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace com.sybeno.Index
{
    /// <summary>
    /// A word of one field, as the index holds it.
    /// </summary>
    public class Term
    {
        internal Lucene.Net.Index.Term inner;

        public Term(string field, string text)
        {
            inner = new Lucene.Net.Index.Term(field, text);
        }
    }

    /// <summary>
    /// Adds to and deletes from the index in a folder. The folder is locked by a plain write.lock
    /// file, which stays there when the process ends without Close.
    /// </summary>
    public class IndexWriter
    {
        private Lucene.Net.Index.IndexWriter inner;

        /// <summary>
        /// create = true replaces whatever the folder holds with an empty index, committed at once
        /// so that a reader can open it; false appends to the index there.
        /// </summary>
        public IndexWriter(string path, Analyzer analyzer, bool create)
        {
            IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, analyzer.inner);
            config.OpenMode = create ? OpenMode.CREATE : OpenMode.APPEND;
            inner = new Lucene.Net.Index.IndexWriter(FSDirectory.Open(path, new SimpleFSLockFactory()), config);
            if (create)
            {
                inner.Commit();
            }
        }

        public void AddDocument(Document doc)
        {
            inner.AddDocument(doc.inner);
        }

        public void DeleteDocuments(Query query)
        {
            inner.DeleteDocuments(query.inner);
        }

        public void DeleteAll()
        {
            inner.DeleteAll();
        }

        public void Commit()
        {
            inner.Commit();
        }

        /// <summary>
        /// Merges the index down to one segment.
        /// </summary>
        public void Optimize()
        {
            inner.ForceMerge(1);
        }

        public void Close()
        {
            inner.Dispose();
        }
    }

    public class IndexReader
    {
        private DirectoryReader inner;

        private IndexReader(DirectoryReader reader)
        {
            inner = reader;
        }

        public static IndexReader Open(string path)
        {
            return new IndexReader(DirectoryReader.Open(FSDirectory.Open(path)));
        }

        public void Close()
        {
            inner.Dispose();
        }
    }
}
