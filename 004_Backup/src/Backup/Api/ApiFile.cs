using System;
using System.IO;

namespace Backup.Api
{
    public class ApiFile
    {
        private Indexer indexer;
        private long id;
        private string name;
        private string path;
        private DateTime lastWriteTimeUtc;
        private long length;

        public ApiFile()
        {
        }

        internal Indexer getIndexer()
        {
            return indexer;
        }

        internal void setIndexer(Indexer indexer)
        {
            this.indexer = indexer;
        }

        public long Id
        {
            set { this.id = value; }
            get { return id; }
        }

        public string Name
        {
            set { this.name = value; }
            get { return name; }
        }

        public string Path
        {
            set { this.path = value; }
            get { return path; }
        }

        public DateTime LastWriteTimeUtc
        {
            get
            {
                return lastWriteTimeUtc;
            }
            set
            {
                this.lastWriteTimeUtc = value;
            }
        }

        public long Length
        {
            get
            {
                return length;
            }
            set
            {
                this.length = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is ApiFile)
            {
                ApiFile f = (ApiFile)obj;
                return Path.Equals(f.Path);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
