// Stand-in for Mono.Android's Java.IO.File: a path on the host's file system.
using System;
using System.Collections.Generic;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        static readonly List<string> ToDeleteOnExit = new List<string>();

        static File()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                lock (ToDeleteOnExit)
                {
                    foreach (var path in ToDeleteOnExit)
                    {
                        try { System.IO.File.Delete(path); }
                        catch (System.IO.IOException) { }
                    }
                }
            };
        }

        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The file is deleted when the process ends.
        /// </summary>
        public void DeleteOnExit()
        {
            lock (ToDeleteOnExit)
                ToDeleteOnExit.Add(Path);
        }

        public override string ToString() => Path;
    }
}
