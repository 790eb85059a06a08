// Stand-in for the Windows Scripting Runtime (scrrun.dll) FileSystemObject, Drive, Folder and File
// and their collections, over System.IO. Only the members showLocal calls.
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

namespace Scripting
{
    public enum DriveTypeConst { UnknownType = 0, Removable = 1, Fixed = 2, Remote = 3, CDRom = 4, RamDisk = 5 }

    public class FileSystemObject
    {
        public Drives Drives
        {
            get
            {
                List<Drive> list = new List<Drive>();
                foreach (DriveInfo d in DriveInfo.GetDrives()) list.Add(new Drive(d));
                return new Drives(list);
            }
        }

        public Folder GetFolder(string folderPath)
        {
            // a drive's root joined to a folder name with "/" ("/" + "/" + "tmp"): redundant separators are
            // one, as for FileSystemObject on Windows; Mono would read "//tmp" as a network (UNC) path
            if (folderPath.StartsWith("//")) folderPath = "/" + folderPath.TrimStart('/');
            if (!Directory.Exists(folderPath)) throw new DirectoryNotFoundException(folderPath);
            return new Folder(new DirectoryInfo(folderPath));
        }
    }

    public class FileSystemObjectClass : FileSystemObject { }

    public class Drive
    {
        private readonly DriveInfo info;
        internal Drive(DriveInfo info) { this.info = info; }

        public string Path { get { return info.Name.Length > 1 ? info.Name.TrimEnd('/', '\\') : info.Name; } }
        public bool IsReady { get { return info.IsReady; } }
        public Folder RootFolder { get { return new Folder(info.RootDirectory); } }

        public string VolumeName
        {
            get { try { return info.VolumeLabel; } catch (IOException) { return ""; } }
        }

        public DriveTypeConst DriveType
        {
            get
            {
                switch (info.DriveType)
                {
                    case System.IO.DriveType.Removable: return DriveTypeConst.Removable;
                    case System.IO.DriveType.Fixed: return DriveTypeConst.Fixed;
                    case System.IO.DriveType.Network: return DriveTypeConst.Remote;
                    case System.IO.DriveType.CDRom: return DriveTypeConst.CDRom;
                    case System.IO.DriveType.Ram: return DriveTypeConst.RamDisk;
                    default: return DriveTypeConst.UnknownType;
                }
            }
        }
    }

    public class Folder
    {
        private readonly DirectoryInfo info;
        internal Folder(DirectoryInfo info) { this.info = info; }

        public string Name { get { return info.Name; } }
        public string Path { get { return info.FullName; } }

        public Folders SubFolders
        {
            get
            {
                List<Folder> list = new List<Folder>();
                try
                {
                    foreach (DirectoryInfo d in info.GetDirectories()) list.Add(new Folder(d));
                }
                catch (UnauthorizedAccessException) { }
                return new Folders(list);
            }
        }
    }

    public class File { }

    public class Drives : IEnumerable
    {
        private readonly List<Drive> items;
        internal Drives(List<Drive> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Folders : IEnumerable
    {
        private readonly List<Folder> items;
        internal Folders(List<Folder> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Files { }
}
