// Stand-in for the search engine's document namespace, handing on to Lucene.Net 4.8.
using Lucene.Net.Documents;

namespace com.sybeno.Documents
{
    /// <summary>
    /// A set of fields that is added to the index and given back by a search.
    /// </summary>
    public class Document
    {
        internal Lucene.Net.Documents.Document inner;

        public Document() : this(new Lucene.Net.Documents.Document()) { }

        internal Document(Lucene.Net.Documents.Document document)
        {
            inner = document;
        }

        public void Add(Field field)
        {
            inner.Add(field.inner);
        }

        /// <summary>
        /// Gives the stored value of the field, or null when the field is not stored.
        /// </summary>
        public string Get(string name)
        {
            return inner.Get(name);
        }
    }

    public class Field
    {
        public enum Store { YES, NO }

        /// <summary>
        /// TOKENIZED runs the value through the analyzer, UN_TOKENIZED indexes it as one term,
        /// NO only stores it.
        /// </summary>
        public enum Index { TOKENIZED, UN_TOKENIZED, NO }

        internal Lucene.Net.Documents.Field inner;

        public Field(string name, string value, Store store, Index index)
        {
            FieldType type = new FieldType();
            type.IsStored = store == Store.YES;
            type.IsIndexed = index != Index.NO;
            type.IsTokenized = index == Index.TOKENIZED;
            inner = new Lucene.Net.Documents.Field(name, value, type);
        }
    }
}
