/*
 * Loads mail templates from resources embedded in an assembly. The constructor points DotLiquid's
 * Template.FileSystem at an EmbeddedFileSystem built from the given assembly and root namespace.
 * When a template name is not in the cache, the base class calls MasterFullPath to turn the name
 * into a resource name, then ReadMasterTemplateFile to get that resource's whole text for parsing.
 */
using System;
using System.Reflection;
using System.IO;
using DotLiquid;
using DotLiquid.FileSystems;
using DotLiquid.Exceptions;
using PommaLabs.Thrower;
using Daltatra.Caravan.Common.MailSender.Core;

namespace Daltatra.Caravan.Common.MailSender.Templating
{
    /// <summary>
    /// Manager for templates embedded into an assembly.
    /// </summary>
    public sealed class EmbeddedMailTemplatesManager : AbstractMailTemplatesManager
  {
        private readonly EmbeddedFileSystem _embeddedFileSystem;
        private readonly Assembly _assembly;

    /// <summary>
    /// Sets the embedded templates path.
    /// </summary>
    public EmbeddedMailTemplatesManager(Assembly assembly, string rootNamespace)
    {
            Raise.ArgumentNullException.IfIsNull(assembly, nameof(assembly), ErrorMessages.Templating_MailTemplatesManager_NullAssembly);
            Raise.ArgumentException.IfIsNullOrWhiteSpace(rootNamespace, nameof(rootNamespace), ErrorMessages.Templating_MailTemplatesManager_MissingRootNamespace);

            var embeddedFileSystem = new EmbeddedFileSystem(assembly, rootNamespace);
            // Template.FileSystem is static, so creating this manager replaces the file system
            // used by every DotLiquid template in the process, including one set by an earlier
            // manager.
            Template.FileSystem = embeddedFileSystem;
            _embeddedFileSystem = embeddedFileSystem;
            _assembly = assembly;
        }

        protected override string MasterFullPath(string templatePath)
        {
            var fullTemplatePath = _embeddedFileSystem.FullPath(templatePath);

            // The file system does not handle the master very well, we help it "tricking" it.
            var templateName = string.Concat(Path.GetFileName(templatePath), ".liquid");
            var dirIndexToRemove = fullTemplatePath.IndexOf(templateName, StringComparison.Ordinal);
            // Drops the single character just before the first ordinal match of the file name plus
            // ".liquid". A match at index 0, or no match at all, makes Remove throw
            // ArgumentOutOfRangeException.
            return fullTemplatePath.Remove(dirIndexToRemove - 1, 1);
        }

        protected override string ReadMasterTemplateFile(string fullTemplatePath)
        {
            // A missing resource comes back as null rather than as an exception, so the check
            // below turns it into a FileSystemException that names the resource.
            var resourceStream = _assembly.GetManifestResourceStream(fullTemplatePath);
            if (resourceStream == null)
            {
                throw new FileSystemException(string.Format(ErrorMessages.Templating_MailTemplatesManager_TemplatePathNotFound, fullTemplatePath), fullTemplatePath);
            }

            // Disposing the reader also disposes the resource stream.
            using (var sr = new StreamReader(resourceStream))
            {
                return sr.ReadToEnd();
            }
        }
  }
}
