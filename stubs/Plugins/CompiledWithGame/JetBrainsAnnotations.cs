// Replacement for the JetBrains annotations the scripts use (stubs/Plugins, compiled with the game): the
// attributes come from the real JetBrains.Annotations package (referenced by Plugins.csproj and handed on to
// the game project); the scripts write [UsedImplicitly] without naming its namespace, so it is imported here
// for the whole game assembly.
global using JetBrains.Annotations;
