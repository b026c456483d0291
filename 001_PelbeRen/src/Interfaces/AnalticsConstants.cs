/*
 * Holds one static, writable Timeout value that any code can reassign at run time.
 */
using System;

namespace PelbeRen.Interfaces
{
    public static class AnalticsConstants
    {
        public static Int32 Timeout = 108000;
    }
}
