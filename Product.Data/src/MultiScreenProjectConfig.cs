/*
 * Stores multi-screen layout projects as folders under a per-account MultiScreen directory. Each
 * project folder holds a MultiScreenProject.json file, and the DefaultConfig folder holds the
 * current project and its per-window subfolders. Readers list the folders, read the first file
 * whose path contains .json and deserialize it, leaving DefaultConfig out of the project list.
 * Writers save, delete, rename and copy project folders, and copy or delete window folders inside
 * DefaultConfig. Public methods other than the constructor catch exceptions and log them through
 * APMLogger, so a failure shows up as null, an empty result or a change that was skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Flight.Base;
using Privotec.Util;
using Privotec.Interface;
using Jalsavan.Sdk;
using System.Linq;
using Privotec.Sdk;

namespace Product.Data
{
	public class MultiScreenProjectConfig : IMultiScreenProjectConfigService
	{
		/// <summary>
		/// Set once in the constructor. Every method builds its paths from it except
		/// DeleteCurrentProjectWindowConfig.
		/// </summary>
		private string _directory = string.Empty;

		/// <summary>
		/// 多屏存储目录  MultiScreen\\文件
		/// </summary>
		public MultiScreenProjectConfig()
		{
			var account = NewProtocol.CurrentToken.Info.Account;
			// The path is per account, so every instance only sees the files of the user logged in
			// when it was built. Named part by part, so that where a backslash is no separator
			// (Mono) it is still the folder the layout windows use (MutilPeriodConfig).
			_directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "MultiScreen");

			if (!Directory.Exists(_directory))
			{
				Directory.CreateDirectory(_directory);
			}
		}

		/// <summary>
		/// 获取所有项目配置JSON字符串
		/// </summary>
		/// <returns>额所有项目配置</returns>
		public List<MultiScreenProjectModel> GetAllProjects()
		{
			List<MultiScreenProjectModel> multiScreenProjectModel = null;

			try
			{
				if (!Directory.Exists(_directory))
				{
					return null;
				}

				var dirs = Directory.GetDirectories(_directory);

				if (dirs == null || dirs.Length == 0)
				{
					return null;
				}

				multiScreenProjectModel = new List<MultiScreenProjectModel>();
				foreach (var dir in dirs)
				{
					if (Path.GetFileName(dir) == ProjectType.DefaultConfig.ToString())
					{
						continue;
					}

					var files = Directory.GetFiles(dir);

					if (files == null || files.Length == 0)
					{
						continue;
					}

					// Contains is not an extension check: the first file whose full path has .json
					// anywhere in it is the one read.
					var filePath = files.FirstOrDefault(r => r.Contains(".json"));

					if (filePath == null)
					{
						continue;
					}
					else
					{
						var fileContent = this.ReadByPath(filePath);

						if (string.IsNullOrEmpty(fileContent))
						{
							continue;
						}
						else
						{
							var multiScreenProject = JsonParser.Instanse.DeserializeToStr<MultiScreenProjectModel>(fileContent);

							if(multiScreenProject != null)
							{
                                if(Path.GetFileName(dir) == ProjectType.Talisman.ToString())
                                {
                                    multiScreenProject.Type = ProjectType.Talisman;
                                }
								multiScreenProjectModel.Add(multiScreenProject);
							}
						}
					}
				}

				multiScreenProjectModel = multiScreenProjectModel.OrderBy(r => r.ID).ToList();
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.GetAllProjects", "");
			}

			return multiScreenProjectModel;
		}

		/// <summary>
		/// 获取所有项目名称
		/// </summary>
		/// <returns>所有项目名称</returns>
		public List<string> GetAllProjectNames()
		{
			List<string> projectNames = null;

			try
			{
				if (!Directory.Exists(_directory))
				{
					return null;
				}

				var dirs = Directory.GetDirectories(_directory);

				if (dirs == null || dirs.Length == 0)
				{
					return null;
				}

				projectNames = new List<string>();
				foreach (var dir in dirs)
				{
					var projectName = Path.GetFileName(dir);
					projectNames.Add(projectName);
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.GetAllProjectNames", "");
			}

			return projectNames;
		}

		/// <summary>
		/// 多屏设置中当前项目 (DefaultConfig)
		/// </summary>
		public MultiScreenProjectModel GetCurrentProject()
		{
			MultiScreenProjectModel multiScreenProjectModel = null;

			try
			{
				if (!Directory.Exists(_directory))
				{
					return null;
				}

				var defaultDir = Path.Combine(_directory, ProjectType.DefaultConfig.ToString());
				if (!Directory.Exists(defaultDir))
				{
					return null;
				}

				var defaultDirFiles = Directory.GetFiles(defaultDir);

				if (defaultDirFiles == null || defaultDirFiles.Length == 0)
				{
					return null;
				}

				foreach (var file in defaultDirFiles)
				{
					if (file.Contains(".json"))
					{
						var fileContent = this.ReadByPath(file);

						if (string.IsNullOrEmpty(fileContent))
						{
							break;
						}

						multiScreenProjectModel = JsonParser.Instanse.DeserializeToStr<MultiScreenProjectModel>(fileContent);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.GetDefaultProject", "");
			}

			return multiScreenProjectModel;
		}

		/// <summary>
		/// 覆盖写入项目多屏文件
		/// </summary>
		/// <param name="projectModel">项目模型</param>
		/// <param name="projectDirName">储存的文件名称</param>
		public void SaveProjectModel(MultiScreenProjectModel projectModel, string projectDirName = null)
		{
			try
			{
				if (projectModel == null)
				{
					throw new Exception("参数不能为空");
				}

				if (!Directory.Exists(_directory))
				{
					Directory.CreateDirectory(_directory);
				}

				if (projectDirName == null)
				{
					projectDirName = projectModel.Name;
				}

				var projectDir = Path.Combine(_directory, projectDirName);

				if (!Directory.Exists(projectDir))
				{
					Directory.CreateDirectory(projectDir);
				}

				// FileMode.Create truncates any existing file, and the file name is fixed, so
				// saving into a folder always replaces that folder's project file.
				FileStream fileStream = new FileStream(Path.Combine(projectDir,"MultiScreenProject.json"), FileMode.Create, FileAccess.Write);
				StreamWriter streamWriter = new StreamWriter(fileStream);
				var jsonStr = JsonParser.Instanse.Serialize(projectModel);
				streamWriter.WriteLine(jsonStr);
				streamWriter.Close();
				fileStream.Close();
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.SaveProjectModel", "");
			}
		}

		/// <summary>
		/// Matches the folder name with a case-sensitive ==, empties the folder recursively and
		/// then removes it. An unknown name does nothing.
		/// </summary>
		public void DeleteProject(string projectName)
		{
			try
			{
				if (!Directory.Exists(_directory))
				{
					return;
				}

				var dirs = Directory.GetDirectories(_directory);

				if (dirs == null || dirs.Length == 0)
				{
					return;
				}

				foreach (var dir in dirs)
				{
					if (Path.GetFileName(dir) == projectName)
                    {
                        DeleteAllInDirectory(dir);      
                        Directory.Delete(dir);
                        break;
                    }
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.DeleteProject", $"Delete MSProject {projectName}:{ex.ToString()}");
			}
		}

		/// <summary>
		/// Reads the old project's JSON, sets the new name and remark, writes the result back into
		/// the old folder and then moves that folder to the new name. The case-insensitive
		/// comparison below lets a rename that only changes letter case get past the existence
		/// check.
		/// </summary>
		public void RenameProjectModel(string oldName, string name, string remark)
		{
			try
			{
				var filePath = GetProjectFilePathByDirectoryName(oldName);

				if (string.IsNullOrEmpty(filePath))
				{
					return;
				}

				if (!File.Exists(filePath))
				{
					return;
				}

				var fileContent = this.ReadByPath(filePath);

				var project = JsonParser.Instanse.DeserializeToStr<MultiScreenProjectModel>(fileContent);
				project.Name = name;
				project.Remark = remark;

				var newDir = Path.Combine(_directory, name);
				// A different name whose folder already exists is not taken, and nothing is written.
				if (!string.Equals(oldName, name, StringComparison.OrdinalIgnoreCase) && Directory.Exists(newDir))
				{
					return;
				}

				//先创建文件在更名字 如果目录不存在就直接创建
				SaveProjectModel(project, oldName);

				Directory.Move(Path.Combine(_directory, oldName), newDir);
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.RenameProjectModel", $"Rename MSProject {oldName} to {name}:{ex.ToString()}");
			}
		}

		/// <summary>
		/// Copies a project folder recursively under a new folder name. The source must match a
		/// folder name exactly, while the source-equals-target check ignores case.
		/// </summary>
		public void CopyProject(string sourceDirName, string targetDirName)
		{
			try
			{
				if (!Directory.Exists(_directory))
				{
					return;
				}

				if (string.IsNullOrEmpty(targetDirName))
				{
					return;
				}

				var dirs = Directory.GetDirectories(_directory);

				if (dirs == null || dirs.Length == 0)
				{
					return;
				}

				// Nothing is done when the source is missing or is the target itself.
				if (string.Equals(sourceDirName, targetDirName, StringComparison.OrdinalIgnoreCase)
					|| !dirs.Any(d => Path.GetFileName(d) == sourceDirName))
				{
					return;
				}

				// The target is cleared first, so copying onto an existing name replaces it.
				this.DeleteProject(targetDirName);

				foreach (var dir in dirs)
				{
					if (Path.GetFileName(dir) == sourceDirName)
                    {
                        var fileTrget   = Path.Combine(_directory, targetDirName);
                        this.CopyDirectory(dir, fileTrget);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.CopyProject", $"Copy MSProject {sourceDirName} to {targetDirName}:{ex.ToString()}");
			}
		}
        /// <summary>
        /// Removes one window's subfolder under DefaultConfig. The path is built from the user name
        /// returned by GetCurUserName at call time, not from _directory. If the folder is missing,
        /// Directory.Delete throws and the exception is logged.
        /// </summary>
        public void DeleteCurrentProjectWindowConfig(string windowId)
        {
            try
            {
                var account = Privotec.Sdk.Helpers.GetCurUserName();
                var filePath = Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    $"users/{account}/MultiScreen/{ProjectType.DefaultConfig}/{windowId}"
                    );
                DeleteAllInDirectory(filePath);
                Directory.Delete(filePath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.DeleteCurrentProjectWindowConfig", "");
            }
        }

        /// <summary>
        /// A missing source does nothing. Files already present in the target are kept, because
        /// CopyDirectory never overwrites an existing file.
        /// </summary>
        public void CopyWindowConfig(string parentWindowId, string newWindowId)
        {
            try
            {
                // 获取当前窗口配置
                var fileSource = Path.Combine(_directory, $"{ProjectType.DefaultConfig}/{parentWindowId}");
                if (!Directory.Exists(fileSource)) 
                {
                    return;
                }
                var fileTarget = Path.Combine(_directory, $"{ProjectType.DefaultConfig}/{newWindowId}");
                if (!Directory.Exists(fileTarget))
                {
                    Directory.CreateDirectory(fileTarget);
                }
                this.CopyDirectory(fileSource, fileTarget);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.CopyWindowConfig", "");
            }
        }

        #region Private Methonds

        /// <summary>
        /// 通过projectName找到文件路径
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns></returns>
        private string GetProjectFilePathByDirectoryName(string projectName)
		{
			string filePath = string.Empty;

			try
			{
				if (!Directory.Exists(_directory))
				{
					return filePath;
				}

				var dirs = Directory.GetDirectories(_directory);

				if (dirs == null || dirs.Length == 0)
				{
					return filePath;
				}

				foreach (var dir in dirs)
				{
					if (Path.GetFileName(dir) == projectName)
					{
						var files = Directory.GetFiles(dir);

						if (files == null || files.Length == 0)
						{
							continue;
						}

						filePath = files.First(r => r.Contains(".json"));
					}
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.GetProjectFilePathByDirectoryName", $"Get MSProject Path {projectName}:{ex.ToString()}");
			}

			return filePath;
		}

		/// <summary>
		/// 根据路径读文件
		/// </summary>
		/// <param name="filePath">路径</param>
		/// <returns>文本串</returns>
		private string ReadByPath(string filePath)
		{
			string fileContent = string.Empty;

			try
			{
				if (!File.Exists(filePath))
				{
					return fileContent;
				}

				FileStream aFile = new FileStream(filePath, FileMode.Open, FileAccess.Read);
				StreamReader sr = new StreamReader(aFile);
				fileContent = sr.ReadToEnd();
				sr.Close();
				aFile.Close();
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "MultiScreenProjectConfig.ReadByPath", $"Read MSProject {filePath}:{ex.ToString()}");
			}

			return fileContent;
		}

		/// <summary>
		/// Deletes every file and, depth first, every subfolder, but leaves dir itself for the
		/// caller to delete. A missing dir is ignored.
		/// </summary>
		private void DeleteAllInDirectory(string dir)
		{
			if (!Directory.Exists(dir))
			{
				return;
			}

			var files = Directory.GetFiles(dir);

			if (files != null && files.Any())
			{
				foreach (var file in files)
				{
					File.Delete(file);
				}
			}

			var dirs = Directory.GetDirectories(dir);

			if (dirs == null || dirs.Length == 0)
			{
				return;
			}

			foreach (var d in dirs)
			{
				this.DeleteAllInDirectory(d);
                Directory.Delete(d);
			}
		}

		/// <summary>
		/// Copies sourceDir into targetDir recursively and creates target folders as needed. A file
		/// that already exists in the target with the same name is left as is, so copying twice
		/// only adds files that were missing.
		/// </summary>
		private void CopyDirectory(string sourceDir, string targetDir)
		{
			if (!Directory.Exists(sourceDir))
			{
				return;
			}

			if (!Directory.Exists(targetDir))
			{
				Directory.CreateDirectory(targetDir);
			}

			var files = Directory.GetFiles(sourceDir);

			if (files != null && files.Any())
			{
				foreach (var file in files)
				{
					var fileTarget = Path.Combine(targetDir, Path.GetFileName(file));

					if (!File.Exists(fileTarget))
					{
                        File.Copy(file, fileTarget);
					}
				}
			}

			var dirs = Directory.GetDirectories(sourceDir);

			if (dirs == null || dirs.Length == 0)
			{
				return;
			}

			foreach (var d in dirs)
			{
				var dirname = Path.GetFileName(d);
				var dirTarget = Path.Combine(targetDir, dirname);

				this.CopyDirectory(d, dirTarget);
			}
		}
		#endregion
	}
}
