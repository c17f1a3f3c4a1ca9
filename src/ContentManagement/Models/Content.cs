using System;

namespace Daltatra.Caravan.Common.ContentManagement.Models
{
  /// <summary>
  /// Describes a content.
  /// </summary>
  public sealed class Content
  {
    /// <summary>
    /// Raw content bytes. Cannot be null.
    /// </summary>
    public byte[] File { get; set; }

    /// <summary>
    /// File extension.
    /// </summary>
    public string Ext { get; set; }

    /// <summary>
    /// Repository in which the content is saved.
    /// </summary>
    public string Repository { get; set; }

    /// <summary>
    /// Path to the content in the repository.
    /// </summary>
    public ContentPath Path { get; set; }

    /// <summary>
    /// Name of the file to which this content is related. Cannot be null.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// Content MIME type.
    /// </summary>
    public string ContentType { get; set; }

    /// <summary>
    /// Version identifier optionally given by content repository.
    /// </summary>
    public string Version { get; set; }
  }
}
