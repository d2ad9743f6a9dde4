/*
 * Keeps a full-text index of files and answers keyword searches over it. create sets up the output
 * folder, opens one writer and one reader on the index directory and builds three query parsers,
 * and destroy optimizes and closes them. addIndex stores one Document per file, keyed by a
 * lowercased, URL-encoded full path that delIndex rebuilds the same way. Each search builds a
 * query, opens its own IndexSearcher and passes the hits to ctl_saveHitsToFile, which writes the
 * matching full paths to a new file under output and returns that file's path. create must run
 * before any other member, since all the others use the fields it sets.
 */
using System;

using com.sybeno.Analysis;
using com.sybeno.Analysis.Standard;
using com.sybeno.Documents;
using com.sybeno.Index;
using com.sybeno.Search;
using com.sybeno.QueryParsers;

using System.IO;
using System.Text;

namespace com.sybeno.DSELib
{
    public class IndexCore
    {
        private Analyzer analyzer;
        private IndexWriter writer;
        private IndexReader reader;
        private MultiFieldQueryParser parser_NameAndContent;
        private MultiFieldQueryParser parser_Content;
        private MultiFieldQueryParser parser_Name;

        private String appDir;
        private String indexDir;
        private String outputDir;

        /// <summary>
        /// appDir is the parent of the index directory, so "d:\app\index" gives the output folder
        /// "d:\app\output"; that folder is deleted and recreated, which removes result files left
        /// by earlier searches.
        /// </summary>
        public void create(String _indexDir)
        {
            indexDir = _indexDir;
            appDir = Directory.GetParent(_indexDir).FullName;
            outputDir = appDir + "\\output";            
            if (Directory.Exists(outputDir))
            { 
                //删除目录以及子目录
                FileUtil.DeleteDir(outputDir);
            }
            Directory.CreateDirectory(outputDir);
            if (!Directory.Exists(indexDir))
            {
                Directory.CreateDirectory(indexDir); //检查索引目录是否存在
            }
            // Only files are counted: an index directory with no files gets a new index, and any
            // other directory is appended to.
            bool create = (Directory.GetFiles(indexDir).Length == 0);
            String lockPath = indexDir + "\\write.lock";
            // The lock file is deleted only when an existing index is reused, so a leftover
            // write.lock does not stop the writer from opening.
            if (!create && System.IO.File.Exists(lockPath))
            {
                //删除锁文件
                System.IO.File.Delete(lockPath);  
            }
            analyzer = new StandardAnalyzer();
            writer = new IndexWriter(indexDir, analyzer, create); //创建一个写入索引的对象,create=true为覆盖索引,=false为追加索引
            reader = IndexReader.Open(indexDir);
            parser_NameAndContent = new MultiFieldQueryParser(new String[] { "name", "content" }, analyzer); //构建搜索解析器
            parser_Content = new MultiFieldQueryParser(new String[] { "content" }, analyzer); //构建搜索解析器
            parser_Name = new MultiFieldQueryParser(new String[] { "name" }, analyzer); //构建搜索解析器
        }

        /// <summary>
        /// Optimizes before closing; after this the writer and reader are closed, so the instance
        /// needs create again before further use.
        /// </summary>
        public void destroy() {
            writer.Optimize();
            writer.Close(); //关闭写入对象
            reader.Close(); //关闭读取对象
        }

        //清空索引库
        public void cleanIndex() {
            // Every document is deleted and the deletion committed, so searchers opened afterwards
            // see an empty index, while the writer stays open for new adds.
            writer.DeleteAll(); //清除 document
            writer.Commit();//提交事务
            writer.Optimize();//重建索引
        }

        //获取文件类型别名
        private string getFileTypeAlias(String ext)
        {
            String fileTypeAlias = "";
            switch (ext)
            {
                case "doc": fileTypeAlias = "1"; break;
                case "docx": fileTypeAlias = "1"; break;
                case "docm": fileTypeAlias = "1"; break;
                case "xls": fileTypeAlias = "2"; break;
                case "xlsx": fileTypeAlias = "2"; break;
                case "xlsm": fileTypeAlias = "2"; break;
                case "ppt": fileTypeAlias = "3"; break;
                case "pptx": fileTypeAlias = "3"; break;
                case "pptm": fileTypeAlias = "3"; break;
                case "vsd": fileTypeAlias = "4"; break;
                case "pdf": fileTypeAlias = "5"; break;
                case "rtf": fileTypeAlias = "6"; break;
                default: fileTypeAlias = ""; break;
            }
            return fileTypeAlias;
        }

        //添加索引
        public void addIndex(String id, String path, String name, String content, bool isCommit)
        {
            String fullpath = path + "\\" + name;
            String ext = getFileTypeAlias(StringUtil.getLastStr(name, '.').ToLower());            
            // delIndex builds its pathid with the same ToLower and UrlEncode calls, so both
            // methods must keep the same normalisation or deletes will stop matching.
            String pathid = System.Web.HttpUtility.UrlEncode(fullpath.ToLower()); //文件存储识别码
            // For a path such as "D:\data" this gives "d", the value search_TypeAndContent
            // compares against when it is given a one-character disk.
            String diskid = path.Substring(0, 1).ToLower();

            Document doc = new Document();
            // UN_TOKENIZED fields are kept as one whole term, so exact and wildcard matching see
            // the full value; only ext and fullpath are stored, and fullpath is stored but not
            // indexed, so it can be read back from hits but not searched.
            doc.Add(new Field("pathid", pathid, Field.Store.NO, Field.Index.UN_TOKENIZED));
            doc.Add(new Field("disk", diskid, Field.Store.NO, Field.Index.UN_TOKENIZED));
            doc.Add(new Field("path", path, Field.Store.NO, Field.Index.TOKENIZED)); //映射磁盘驱动器
            doc.Add(new Field("name", name, Field.Store.NO, Field.Index.TOKENIZED));
            doc.Add(new Field("ext", ext, Field.Store.YES, Field.Index.UN_TOKENIZED));
            doc.Add(new Field("content", content, Field.Store.NO, Field.Index.TOKENIZED));
            doc.Add(new Field("fullpath", fullpath, Field.Store.YES, Field.Index.NO));
    
            writer.AddDocument(doc);

            // With isCommit false the document stays pending in the writer, and searchers opened
            // before a later Commit or addIndexCommit may not find it.
            if (isCommit)
            {
                writer.Commit(); //提交事务
                writer.Optimize(); //重建索引
            }
        }

        //添加索引
        public void addIndex(String id, String path, String name, String content)
        {
            // This overload commits and optimizes on every call; for many files, the five-argument
            // overload with false followed by one addIndexCommit avoids optimizing per file.
            addIndex(id, path, name, content, true); //true=立即重建索引
        }

        //添加索引完成
        public void addIndexCommit()
        {
            writer.Commit(); //提交事务
            writer.Optimize(); //重建索引
        }

        //删除索引(文档路径)
        public void delIndex(String fullpath, bool isCommit)
        {
            String pathid = System.Web.HttpUtility.UrlEncode(fullpath.ToLower()); //文件ID
            // Every document carrying this pathid is deleted, including duplicates if the same
            // file was added more than once.
            WildcardQuery wQuery = new WildcardQuery(new Term("pathid", pathid));  
            writer.DeleteDocuments(wQuery);
            if (isCommit)
            {
                writer.Commit(); //提交事务
            }            
        }
        
        /// <summary>
        /// Only the parsed query over name and content is used here, without the substring wildcard
        /// terms that search_NameAndContent adds.
        /// </summary>
        public String searchToFile(String keyword)
        { 
            Query query = parser_NameAndContent.Parse(keyword); //搜索器,开始搜索名称name, 搜索内容content
            // A new searcher is opened per call, so it sees the index as committed at that moment.
            IndexSearcher searcher = new IndexSearcher(indexDir); //建立查询索引对象,indexDir="d:/index"
            Hits hits = searcher.Search(query); //搜索,返回搜索结果                       
            String savePath = ctl_saveHitsToFile(hits);            
            searcher.Close(); //关闭搜索
            return savePath;
        }

        public String search_NameAndContent(String keyword)
        {
            Query query1 = parser_NameAndContent.Parse(keyword); //搜索器,开始搜索名称name, 搜索内容content
            // The wildcard terms catch substrings that the parsed query cannot find; the keyword
            // is lowercased to match the index, where the analyzer lowers name and content.
            WildcardQuery query2 = new WildcardQuery(new Term("name", "*" + keyword.ToLower() + "*"));
            WildcardQuery query3 = new WildcardQuery(new Term("content", "*" + keyword.ToLower() + "*"));

            BooleanQuery booleanQuery = new BooleanQuery();
            // All three clauses are SHOULD, so a document matches when any one of them matches.
            booleanQuery.Add(query1, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足
            booleanQuery.Add(query2, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足
            booleanQuery.Add(query3, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足
            
            IndexSearcher searcher = new IndexSearcher(indexDir); //建立查询索引对象,indexDir="d:/index"
            Hits hits = searcher.Search(booleanQuery); //搜索,返回搜索结果
            //...调用搜索结果处理
            String savePath = ctl_saveHitsToFile(hits);
            searcher.Close(); //关闭搜索      
            return savePath;
        }

        /// <summary>
        /// The keyword group, the file type and, when given, the disk are all MUST clauses, so
        /// every one has to match. filetypes is compared as one exact term against the stored
        /// alias, such as "1", so passing an extension like "docx" finds nothing.
        /// </summary>
        public String search_TypeAndContent(String disk, String filetypes, String keyword)
        { 
            keyword = keyword.ToLower();
            disk = disk.ToLower();

            //文件类型查询
            Query query1 = new TermQuery(new Term("ext", filetypes));
            //关键字检索
            BooleanQuery query2 = new BooleanQuery();
            Query query3 = parser_Content.Parse(keyword); //搜索器,开始搜索内容content
            WildcardQuery query4 = new WildcardQuery(new Term("content", "*" + keyword + "*"));
            query2.Add(query3, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足
            query2.Add(query4, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足

            BooleanQuery booleanQuery = new BooleanQuery(); //逻辑与and
            booleanQuery.Add(query2, BooleanClause.Occur.MUST); //关键字查询
            booleanQuery.Add(query1, BooleanClause.Occur.MUST); //文件类型查询
            // The disk filter is added only for exactly one character: "D" becomes "d" and limits
            // hits to paths starting with it, while an empty or longer value searches every disk.
            if(disk.Length==1)
            {
                WildcardQuery query5 = new WildcardQuery(new Term("disk", disk)); 
                booleanQuery.Add(query5, BooleanClause.Occur.MUST); 
            }
             
            IndexSearcher searcher = new IndexSearcher(indexDir); //建立查询索引对象,indexDir="d:/index"
            Hits hits = searcher.Search(booleanQuery); //搜索,返回搜索结果
            //...调用搜索结果处理
            String savePath = ctl_saveHitsToFile(hits);
            searcher.Close(); //关闭搜索 
            
            return savePath;
        }


        /// <summary>
        /// Same approach as search_NameAndContent but limited to the content field.
        /// </summary>
        public String search_Content(String keyword)
        {            
            Query query1 = parser_Content.Parse(keyword); //搜索器,开始搜索内容content
            WildcardQuery query2 = new WildcardQuery(new Term("content", "*" + keyword.ToLower() + "*"));

            BooleanQuery booleanQuery = new BooleanQuery();
            booleanQuery.Add(query1, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足
            booleanQuery.Add(query2, BooleanClause.Occur.SHOULD); //用户的要求可以1个也不满足

            IndexSearcher searcher = new IndexSearcher(indexDir); //建立查询索引对象,indexDir="d:/index"
            Hits hits = searcher.Search(booleanQuery); //搜索,返回搜索结果
            //...调用搜索结果处理
            String savePath = ctl_saveHitsToFile(hits);
            searcher.Close(); //关闭搜索 
            return savePath;
        }

        //搜索结果输出结果到文件
        private String ctl_saveHitsToFile(Hits hits)
        {
            // With no hits no file is created and "" is returned, so callers must check for the
            // empty string before opening a result.
            if (hits.Length() > 0)
            {
                // A GUID name gives each search its own file, and these files stay under output
                // until create clears the folder.
                String fpath = outputDir + "\\" + Guid.NewGuid().ToString() + ".dat";
                // Results are written in GBK, so whatever reads the file must decode it with the
                // same encoding.
                StreamWriter sw = new StreamWriter(fpath, true, System.Text.Encoding.GetEncoding("GBK"));  
                //输出结果到文本文件
                for (int found = 0; found < hits.Length(); found++) //循环搜索结果
                {
                    Document doc = hits.Doc(found); //取得搜索到的文档文件
                    String fullpath = doc.Get("fullpath");                    
                    sw.WriteLine(fullpath);
                }
                sw.Flush();
                sw.Close();
                return fpath;
            }
            return "";
        }

        //索引中断的话需要查看索引文件的完整性
        public void optimize()
        {
            // Merges the index segments through the open writer, which must have been set up by
            // create.
            writer.Optimize(); //重建索引文件
        }

    }//end IndexCore class
}//end namespace
