/*
 * Checks the Liquid template managers. The local manager reads templates from a folder and the
 * embedded one from assembly resources under a namespace prefix; both render the welcome template
 * together with its include and raise DotLiquid's FileSystemException for a missing name. Loaded
 * templates are cached, and the not-supported manager throws NotSupportedException on any load.
 */
using System;
using System.IO;
using Daltatra.Caravan.Common.MailSender.Templating;
using DotLiquid;
using DotLiquid.Exceptions;
using Xunit;

namespace Daltatra.Caravan.Common.Tests
{
    public sealed class MailTemplatesManagerTests
    {
        private static readonly Hash Variables = Hash.FromAnonymousObject(new { name = "Ann" });

        [Fact]
        public void LocalTemplateIsRenderedWithItsInclude()
        {
            var manager = new LocalMailTemplatesManager(Path.Combine(AppContext.BaseDirectory, "Templates"));

            // The heading in the output comes from the include, so the include was resolved;
            // Render keeps the template's final line feed.
            Assert.Equal("<h1>Caravan</h1>\n<p>Hello Ann!</p>\n", manager.LoadTemplate("welcome").Render(Variables));
            Assert.Throws<FileSystemException>(() => manager.LoadTemplate("missing"));
        }

        [Fact]
        public void EmbeddedTemplateIsRenderedWithItsInclude()
        {
            var manager = new EmbeddedMailTemplatesManager(typeof(MailTemplatesManagerTests).Assembly, "Daltatra.Caravan.Common.Tests.Templates");

            Assert.Equal("<h1>Caravan</h1>\n<p>Hello Ann!</p>\n", manager.LoadTemplate("welcome").Render(Variables));
            Assert.Throws<FileSystemException>(() => manager.LoadTemplate("missing"));
        }

        [Fact]
        public void LoadedTemplateIsCachedUntilTheCapacityChanges()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "cached.liquid"), "Hi {{ name }}");
                var manager = new LocalMailTemplatesManager(folder);
                var template = manager.LoadTemplate("cached");
                // The file is gone after the first load, so the second load can only succeed from
                // the cache and must return the same instance.
                File.Delete(Path.Combine(folder, "cached.liquid"));

                Assert.Same(template, manager.LoadTemplate("cached"));

                // Changing the capacity drops the cached templates, so the next load goes back to
                // the deleted file and fails.
                manager.LRUCacheCapacity = 5;
                Assert.Throws<FileSystemException>(() => manager.LoadTemplate("cached"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NotSupportedManagerThrows()
        {
            Assert.Throws<NotSupportedException>(() => new NotSupportedMailTemplatesManager().LoadTemplate("welcome"));
        }
    }
}
