/*
 * Bit flags, so Tester | Developer combines to the value 3.
 */
using System;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [Flags]
    public enum AccountFlags
    {
        None = 0x0,
        Tester = 0x1,
        Developer = 0x2      
    }
}
