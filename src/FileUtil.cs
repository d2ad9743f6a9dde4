/*
 * Removes a folder together with everything beneath it.
 */
using System;
using System.IO;

namespace com.sybeno.DSELib
{
    public class FileUtil
    {
        //删除目录以及子目录
        public static void DeleteDir(String dir)
        {
            Directory.Delete(dir, true);
        }
    }
}
