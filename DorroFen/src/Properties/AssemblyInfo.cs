using MelviLix.Attributes;

// NamespaceBrowser scans only assemblies that carry this attribute for node types.
[assembly: PluginAssembly]
