/*
 * File-system helpers. One returns the process working directory. The other copies a folder tree
 * recursively and returns the number of files copied, or -1 on failure.
 */
using System.IO;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// 路径工具
	/// </summary>
	public static class PathUtil
	{
		/// <summary>
		/// 获取当前项目目录
		/// </summary>
		public static string CurrentProjectDirectoy()
		{
			return Directory.GetCurrentDirectory();
		}

		/// <summary>
		/// 复制 文件夹
		/// </summary>
		/// <param name="sourceFolder">原文件路径 </param>
		/// <param name="destFolder">目标文件路径 </param>
		/// <returns>复制的文件数，复制失败返回 -1</returns>
		public static int CopyFolder(string sourceFolder, string destFolder)
		{
			try
			{
				//如果目标路径不存在，则创建目标路径 
				if (!Directory.Exists(sourceFolder)) return 0;
				// This line is reached only when the source exists, so a missing source returns 0
				// and no destination is created.
				if (!Directory.Exists(destFolder))
				{
					Directory.CreateDirectory(destFolder);
				}

				//得到原文件根目录下的所有文件 
				string[] files = Directory.GetFiles(sourceFolder);
				foreach (string file in files)
				{
					string fileName = Path.GetFileName(file);
					//获取目标文件的完整名称 
					string destPath = Path.Combine(destFolder, fileName);
					// File.Copy throws if the destination file already exists. The catch turns
					// that into -1, and files already copied stay.
					File.Copy(file, destPath);
				}

				//得到原文件根目录下的所有文件夹 
				string[] folders = Directory.GetDirectories(sourceFolder);
				var fileNum = files.Length;
				foreach (string folder in folders)
				{
					string folderName = Path.GetFileName(folder);
					//获取目标文件夹的完整名称 
					string destPath = Path.Combine(destFolder, folderName);
					var folderFileNum = CopyFolder(folder, destPath); //回归调用此方法 
					// A -1 from a subfolder is passed up. Example: two root files plus a subfolder
					// with three files gives 2 + 3 = 5.
					if (folderFileNum < 0) return -1;
					fileNum += folderFileNum;
				}

				return fileNum;
			}
			catch
			{
				return -1;
			}
		}
	}
}
