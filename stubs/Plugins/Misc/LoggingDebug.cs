// Replacement for the Logging plug-in's Debug class (stubs/Plugins): ModalWaitScreen names it in a using alias
// and calls none of its members.
namespace Logging
{
    public static class Debug
    {
    }
}
