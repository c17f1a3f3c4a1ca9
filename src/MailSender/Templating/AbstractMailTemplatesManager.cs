using DotLiquid;
using Daltatra.Caravan.Common.Collections.Concurrent;
using Daltatra.Caravan.Common.MailSender.Core;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.MailSender.Templating
{
    /// <summary>
    /// Abstract manager for mail templates.
    /// </summary>
    public abstract class AbstractMailTemplatesManager : IMailTemplatesManager
    {
        // Storing templates from LRU cache, to avoid performance penalty due to template parsing.
        private int _lruCacheCapacity = 10;
        /// <summary>
        /// Replaced as a whole when the capacity changes, so every cached template is dropped at
        /// that point.
        /// </summary>
        private ConcurrentLRUCache<string, Template> _lruCache;

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected AbstractMailTemplatesManager()
        {
            _lruCache = new ConcurrentLRUCache<string, Template>(_lruCacheCapacity);
        }

        /// <summary>
        /// Capacity of the cache used for templates.
        /// </summary>
        public int LRUCacheCapacity
        {
            get { return _lruCacheCapacity; }
            set
            {
                // The new cache throws for a value below 1, and it does so before either field is
                // reassigned.
                _lruCache = new ConcurrentLRUCache<string, Template>(value);
                _lruCacheCapacity = value;
            }
        }

        /// <summary>
        /// Gets the template identified by the given path.
        /// </summary>
        /// <param name="templateName">The path of a template.</param>
        /// <returns>Template identified by the given path.</returns>
        public Template LoadTemplate(string templateName)
        {
            // Keys are the template names as passed, so names differing only in case or separators
            // are cached separately.
            var cachedTemplateRes = _lruCache.TryGetValue(templateName);

            if (cachedTemplateRes.HasValue)
            {
                return cachedTemplateRes.Value;
            }

            // On a miss, two threads may both parse the same template; the second Add replaces the
            // first.
            var fullTemplatePath = MasterFullPath(templateName);

            var templateText = ReadMasterTemplateFile(fullTemplatePath);
            // The parse happens before caching, so a template that fails to parse is never stored.
            var masterTemplate = Template.Parse(templateText);

            _lruCache.Add(templateName, masterTemplate);

            return masterTemplate;
        }

        /// <summary>
        /// Prepends a master not to the given template path.
        /// </summary>
        protected abstract string MasterFullPath(string templatePath);

        /// <summary>
        /// Reads the whole content of the file.
        /// </summary>
        /// <param name="fullTemplatePath">Path of template file to be read.</param>
        protected abstract string ReadMasterTemplateFile(string fullTemplatePath);
    }
}
