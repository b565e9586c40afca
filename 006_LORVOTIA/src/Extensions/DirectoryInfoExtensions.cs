using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace LORVOTIA.Extensions
{
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// Grants everyone full control of the folder, its subfolders and files (e.g. so that the
		/// SQL Server service can write a backup there).
		/// </summary>
		public static void SetFullPermissions(this DirectoryInfo directory)
		{
			DirectorySecurity security = directory.GetAccessControl();
			security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
				FileSystemRights.FullControl,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None,
				AccessControlType.Allow));
			directory.SetAccessControl(security);
		}
	}
}
