/*
 * Holds constants giving this assembly's name, root namespace, version strings, build
 * configuration and source commit, visible only inside the assembly.
 */
using System;
internal static class ThisAssembly {
    internal const string AssemblyVersion = "0.0.0.0";
    internal const string AssemblyFileVersion = "0.0.0.56561";
    internal const string AssemblyInformationalVersion = "0.0.0--preview.0+dcf1562f4c";
    internal const string AssemblyConfiguration = "Release";
    internal const string RootNamespace = "LanviTro.Auth.Shared";
    internal const string AssemblyName = "LanviTro.Auth.Shared";

    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;
    internal const string GitCommitId = "dcf1562f4cf95332e83be2d831f3b2eb30e05712";
    /// <summary>
    /// Static readonly because a DateTime cannot be a const; the value is built from a tick count
    /// and marked as UTC.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638628669870000000L, DateTimeKind.Utc);
}
