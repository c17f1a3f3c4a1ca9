/*
 * Loads mail templates from files under an absolute directory. The constructor sets DotLiquid's
 * static Template.FileSystem to a LocalFileSystem rooted there. On a cache miss, the base class
 * maps a template name through MasterFullPath and reads the result with ReadMasterTemplateFile.
 */
using System.IO;
using DotLiquid;
using DotLiquid.FileSystems;
using Daltatra.Caravan.Common.MailSender.Core;
using PommaLabs.Thrower;
using System;
using DotLiquid.Exceptions;

namespace Daltatra.Caravan.Common.MailSender.Templating
{
    /// <summary>
    /// Manager for mail templates, which are taken from local file system.
    /// </summary>
    public sealed class LocalMailTemplatesManager : AbstractMailTemplatesManager
    {
        private readonly LocalFileSystem _localFileSystem;

        /// <summary>
        /// Sets an absolute path where templates will be found.
        /// </summary>
        public LocalMailTemplatesManager(string absolutePath)
        {
            Raise.ArgumentException.IfIsNullOrWhiteSpace(absolutePath, nameof(absolutePath), ErrorMessages.Templating_MailTemplatesManager_MissingAbsolutePath);

            var localFileSystem = new LocalFileSystem(absolutePath);
            Template.FileSystem = localFileSystem;
            _localFileSystem = localFileSystem;
        }

        protected override string MasterFullPath(string templatePath)
        {
            var fullTemplatePath = _localFileSystem.FullPath(templatePath);

            var dirPath = Path.GetDirectoryName(fullTemplatePath);
            // Removes the first character of the file name that LocalFileSystem.FullPath builds,
            // so the master is read from the same directory under the shortened name. An empty
            // file name makes Substring throw.
            var fileName = Path.GetFileName(fullTemplatePath).Substring(1);

            return Path.Combine(dirPath, fileName);
        }

        protected override string ReadMasterTemplateFile(string fullTemplatePath)
        {
            // A missing file is reported as a FileSystemException carrying the path, the same
            // exception type the embedded manager throws.
            if (!File.Exists(fullTemplatePath))
            {
                throw new FileSystemException(string.Format(ErrorMessages.Templating_MailTemplatesManager_TemplatePathNotFound, fullTemplatePath), fullTemplatePath);
            }

            // File.ReadAllText detects the encoding from a byte order mark and otherwise reads the
            // file as UTF-8.
            return File.ReadAllText(fullTemplatePath);
        }
    }
}
