// Stand-in for the BRADETO Titan file server and its interop API, which can't be had here.
// Only the members the site calls. It serves a data folder (BRADETO_DATA) that holds
// users.txt (name|password|home) and quicklinks.txt (id|file|password|expires yyyy-MM-dd|description),
// each home and file named relative to that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace BRADETO.Titan.Interop
{
    public enum ErrorCodes
    {
        SUCCESS = 0, LOGON_FAILED = 1001, NOT_FOUND = 1002, ALREADY_EXISTS = 1003,
        CANT_CREATE_FILE = 1007, UNKNOWN_QUICKLINK = 1011, WRONG_PASSWORD = 1012, QUICKLINK_EXPIRED = 1013
    }

    public enum BRADETOFileOpenFlags { eReadOnly = 0, eCreateNew = 1 }

    [Flags]
    public enum BehaviorFlags { eContainer = 1 }

    public class ServerAPIResult
    {
        public int ErrorCode;
        public object Result;

        public ServerAPIResult(ErrorCodes errorCode, object result)
        {
            ErrorCode = (int)errorCode;
            Result = result;
        }
    }

    public class DataRecord : Dictionary<string, object>
    {
    }

    public class BRADETOStream
    {
        Stream stream;

        public BRADETOStream(string name, Stream stream)
        {
            Name = name;
            this.stream = stream;
        }

        public string Name { get; private set; }

        public int Read(int count, byte[] buffer)
        {
            return stream.Read(buffer, 0, count);
        }

        public ServerAPIResult Write(byte[] buffer, int count)
        {
            stream.Write(buffer, 0, count);
            return new ServerAPIResult(ErrorCodes.SUCCESS, null);
        }

        public void Close()
        {
            stream.Close();
        }
    }

    public interface IServer
    {
        FileSystem CreateFileSystem();
        string GetErrorMessage(int errorCode);
        void SetLastError(int errorCode, string message);
        ServerAPIResult Logon(string user, string password);
        ServerAPIResult QuickLinkLogon(string quickLinkId, string password);
        ServerAPIResult GetFolderContents(string session, string path);
    }

    class Session
    {
        public string Home;
        public string QuickLinkId;
        public string QuickLinkFile;
    }

    public class Server : IServer
    {
        readonly string dataFolder;
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        string lastError;

        public Server(string dataFolder)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
        }

        public FileSystem CreateFileSystem()
        {
            return new FileSystem(this);
        }

        public string GetErrorMessage(int errorCode)
        {
            switch ((ErrorCodes)errorCode)
            {
                case ErrorCodes.SUCCESS: return "Success.";
                case ErrorCodes.LOGON_FAILED: return "The user name or password is wrong.";
                case ErrorCodes.NOT_FOUND: return "The file or folder was not found.";
                case ErrorCodes.ALREADY_EXISTS: return "A file or folder of that name exists already.";
                case ErrorCodes.CANT_CREATE_FILE: return "The file can't be created.";
                case ErrorCodes.UNKNOWN_QUICKLINK: return "There is no such quick link.";
                case ErrorCodes.WRONG_PASSWORD: return "The quick link password is wrong.";
                case ErrorCodes.QUICKLINK_EXPIRED: return "The quick link has expired.";
                default: return "Error " + errorCode + ".";
            }
        }

        public void SetLastError(int errorCode, string message)
        {
            lastError = errorCode + ": " + message;
        }

        public ServerAPIResult Logon(string user, string password)
        {
            foreach (string[] fields in ReadData("users.txt"))
            {
                if (fields[0] == user && fields[1] == password)
                    return new ServerAPIResult(ErrorCodes.SUCCESS, NewSession(new Session { Home = DataPath(fields[2]) }));
            }
            return new ServerAPIResult(ErrorCodes.LOGON_FAILED, null);
        }

        public ServerAPIResult QuickLinkLogon(string quickLinkId, string password)
        {
            foreach (string[] fields in ReadData("quicklinks.txt"))
            {
                if (fields[0] != quickLinkId)
                    continue;
                if (DateTime.Parse(fields[3]) < DateTime.Today)
                    return new ServerAPIResult(ErrorCodes.QUICKLINK_EXPIRED, null);
                if (fields[2] != "" && fields[2] != password)
                    return new ServerAPIResult(ErrorCodes.WRONG_PASSWORD, null);

                DataRecord link = new DataRecord();
                link["Session"] = NewSession(new Session { QuickLinkId = quickLinkId, QuickLinkFile = DataPath(fields[1]) });
                link["FileName"] = Path.GetFileName(fields[1]);
                link["ExpiresOn"] = fields[3];
                link["Description"] = fields[4];
                return new ServerAPIResult(ErrorCodes.SUCCESS, link);
            }
            return new ServerAPIResult(ErrorCodes.UNKNOWN_QUICKLINK, null);
        }

        public ServerAPIResult GetFolderContents(string session, string path)
        {
            string folder = Resolve(session, path);
            if (folder == null || !Directory.Exists(folder))
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);

            FileSystemInfo[] items = new DirectoryInfo(folder).GetFileSystemInfos();
            Array.Sort(items, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            return new ServerAPIResult(ErrorCodes.SUCCESS, Array.ConvertAll(items, Record));
        }

        internal static DataRecord Record(FileSystemInfo info)
        {
            DataRecord record = new DataRecord();
            record["Name"] = info.Name;
            record["Modified"] = info.LastWriteTime;
            record["Size"] = info is FileInfo ? ((FileInfo)info).Length : 0L;
            record["Behavior"] = info is DirectoryInfo ? (int)BehaviorFlags.eContainer : 0;
            return record;
        }

        // The local path of a path in the session: inside the user's home, or the quick link's file by its id.
        internal string Resolve(string session, string path)
        {
            Session s;
            lock (sessions)
            {
                if (session == null || !sessions.TryGetValue(session, out s))
                    return null;
            }
            if (s.QuickLinkId != null)
                return path == s.QuickLinkId ? s.QuickLinkFile : null;
            if (path == null)
                return null;

            string full = Path.GetFullPath(Path.Combine(s.Home, path.Replace('\\', '/').TrimStart('/')));
            return full == s.Home || full.StartsWith(s.Home + "/") ? full : null;
        }

        string NewSession(Session session)
        {
            string id = Guid.NewGuid().ToString("N");
            lock (sessions)
                sessions[id] = session;
            return id;
        }

        string DataPath(string relative)
        {
            return Path.GetFullPath(Path.Combine(dataFolder, relative)).TrimEnd('/');
        }

        IEnumerable<string[]> ReadData(string name)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(dataFolder, name)))
            {
                if (line.Trim() != "")
                    yield return line.Split('|');
            }
        }
    }

    public class FileSystem
    {
        readonly Server server;

        internal FileSystem(Server server)
        {
            this.server = server;
        }

        public ServerAPIResult OpenFileStream(string session, string path, int flags, long size)
        {
            string file = server.Resolve(session, path);
            if (file == null)
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);
            if ((flags & (int)BRADETOFileOpenFlags.eCreateNew) != 0)
            {
                try
                {
                    return new ServerAPIResult(ErrorCodes.SUCCESS, new BRADETOStream(Path.GetFileName(file), new FileStream(file, FileMode.CreateNew)));
                }
                catch (IOException)
                {
                    return new ServerAPIResult(ErrorCodes.CANT_CREATE_FILE, null);
                }
            }
            if (!File.Exists(file))
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);
            return new ServerAPIResult(ErrorCodes.SUCCESS, new BRADETOStream(Path.GetFileName(file), File.OpenRead(file)));
        }

        // The folder as a zip of all the files below it.
        public ServerAPIResult OpenFolderStream(string session, string path)
        {
            string folder = server.Resolve(session, path);
            if (folder == null || !Directory.Exists(folder))
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);

            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    using (Stream entry = archive.CreateEntry(file.Substring(folder.Length + 1)).Open())
                    using (Stream source = File.OpenRead(file))
                        source.CopyTo(entry);
                }
            }
            zip.Position = 0;
            return new ServerAPIResult(ErrorCodes.SUCCESS, new BRADETOStream(Path.GetFileName(folder) + ".zip", zip));
        }

        public ServerAPIResult CreateFolder(string session, string path)
        {
            string folder = server.Resolve(session, path);
            if (folder == null || !Directory.Exists(Path.GetDirectoryName(folder)))
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);
            if (Directory.Exists(folder) || File.Exists(folder))
                return new ServerAPIResult(ErrorCodes.ALREADY_EXISTS, null);
            Directory.CreateDirectory(folder);
            return new ServerAPIResult(ErrorCodes.SUCCESS, null);
        }

        public ServerAPIResult GetProperties(string session, string path, string properties)
        {
            string item = server.Resolve(session, path);
            if (item != null && Directory.Exists(item))
                return new ServerAPIResult(ErrorCodes.SUCCESS, Server.Record(new DirectoryInfo(item)));
            if (item != null && File.Exists(item))
                return new ServerAPIResult(ErrorCodes.SUCCESS, Server.Record(new FileInfo(item)));
            return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);
        }

        public ServerAPIResult RenameFile(string session, string from, string to)
        {
            string source = server.Resolve(session, from), target = server.Resolve(session, to);
            if (source == null || target == null || !(Directory.Exists(source) || File.Exists(source)))
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);
            if (Directory.Exists(target) || File.Exists(target))
                return new ServerAPIResult(ErrorCodes.ALREADY_EXISTS, null);
            if (Directory.Exists(source))
                Directory.Move(source, target);
            else
                File.Move(source, target);
            return new ServerAPIResult(ErrorCodes.SUCCESS, null);
        }

        public ServerAPIResult DeleteFile(string session, string path)
        {
            string file = server.Resolve(session, path);
            if (file == null || !File.Exists(file))
                return new ServerAPIResult(ErrorCodes.NOT_FOUND, null);
            File.Delete(file);
            return new ServerAPIResult(ErrorCodes.SUCCESS, null);
        }
    }
}
