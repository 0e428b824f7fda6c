// Stand-in for Crestron's SIMPL# SDK (Crestron.SimplSharp.CrestronIO): the SDK's stream names over System.IO.
namespace Crestron.SimplSharp.CrestronIO
{
    public enum FileMode { CreateNew = 1, Create, Open, OpenOrCreate, Truncate, Append }

    public enum FileAccess { Read = 1, Write, ReadWrite }

    public enum SeekOrigin { Begin, Current, End }

    public class FileStream : System.IO.FileStream
    {
        public FileStream(string path, FileMode mode, FileAccess access)
            : base(path, (System.IO.FileMode)mode, (System.IO.FileAccess)access)
        {
        }
    }

    public class MemoryStream : System.IO.MemoryStream
    {
        public long Seek(long offset, SeekOrigin origin)
        {
            return base.Seek(offset, (System.IO.SeekOrigin)origin);
        }
    }

    public class StreamReader : System.IO.StreamReader
    {
        public StreamReader(System.IO.Stream stream)
            : base(stream)
        {
        }
    }

    public class StreamWriter : System.IO.StreamWriter
    {
        public StreamWriter(System.IO.Stream stream)
            : base(stream)
        {
        }
    }

    public class BinaryWriter : System.IO.BinaryWriter
    {
        public BinaryWriter(System.IO.Stream stream)
            : base(stream)
        {
        }
    }
}
