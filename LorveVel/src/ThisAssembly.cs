using System;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.146.9529")]
internal static class ThisAssembly
{
    internal const string AssemblyInformationalVersion = "4.12.1+0b63052c04";
    internal const string AssemblyVersion = "4.12.1.0";
    internal const string AssemblyFileVersion = "4.12.1.0";
    internal const string RootNamespace = "LorveVel";
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyName = "LorveVel";
    internal const string GitCommitId = "0b63052c0498cfac0ba5a0dc9cd12f8ad93c5aee";
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;
    internal static readonly DateTime GitCommitDate = new DateTime(639306898320000000L, DateTimeKind.Utc);
    internal const string AssemblyTitle = AssemblyName;
}
