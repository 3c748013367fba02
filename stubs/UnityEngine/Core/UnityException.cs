// Part of the engine stand-in (stubs/UnityEngine): UnityException, the error the engine throws on misuse.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
