/*
 * Records which provider could not find which vFile path, and builds the exception message from
 * both.
 */
using System;

namespace Valdera.Kernel.VFile {
  /// <summary>
  /// Exception that is thrown by providers when they cannot find the associated vFile.
  /// </summary>
  public class PrinoraVFileNotFoundException : Exception {
    private IPrinoraVFileProvider _provider;
    private string _absolutePath;

    /// <summary>
    /// The message is built by a static helper because it must be ready before the base constructor
    /// runs. A null provider throws a NullReferenceException there, before this exception exists.
    /// </summary>
    public PrinoraVFileNotFoundException(IPrinoraVFileProvider provider, string absolutePath, Exception inner)
      : base(_formatMessage(provider, absolutePath), inner) {
      this.AbsolutePath = absolutePath;
      this.Provider = provider;
    }

    /// <summary>
    /// Both properties are set only in the constructor.
    /// </summary>
    public IPrinoraVFileProvider Provider {
      get {
        return _provider;
      }
      private set {
        _provider = value;
      }
    }

    public string AbsolutePath {
      get {
        return _absolutePath;
      }
      private set {
        _absolutePath = value;
      }
    }

    private static string _formatMessage(IPrinoraVFileProvider provider, string absolutePath) {
      return $"The vFile '{absolutePath}' on provider '{provider.ProviderName}' appears to have been deleted.";
    }
  }
}
