// Stand-in for Windows' WMI (System.Management), compiled into DRVClean off Windows only; not WMI.
// Get() lists one "Local Fixed Disk" per drive letter X for which the working directory holds an
// entry whose name begins with "X:", with FileSystem and FreeSpace read from the file system that
// holds the working directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string scope, string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            string workDir = Directory.GetCurrentDirectory();
            DriveInfo host = DriveInfo.GetDrives()
                .Where(d => (workDir + "/").StartsWith(d.Name.TrimEnd('/') + "/"))
                .OrderBy(d => d.Name.Length)
                .Last();
            string[] names = Directory.GetFileSystemEntries(workDir).Select(Path.GetFileName).ToArray();

            ManagementObjectCollection disks = new ManagementObjectCollection();
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                if (names.Any(n => n.StartsWith(letter + ":")))
                {
                    ManagementObject disk = new ManagementObject();
                    disk.properties["Name"] = letter + ":";
                    disk.properties["Description"] = "Local Fixed Disk";
                    disk.properties["FileSystem"] = host.DriveFormat;
                    disk.properties["FreeSpace"] = (ulong)host.TotalFreeSpace;
                    disks.Add(disk);
                }
            }
            return disks;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        internal Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementException : Exception
    {
    }
}
