// MelviLix is catalogued as a plugin (NamespaceBrowser.LoadPluginsServer), so its node types and
// its translation table are loaded.
[assembly: MelviLix.Attributes.PluginAssembly]
