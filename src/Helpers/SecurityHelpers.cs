/*
 * Copies a SecureString's contents into an ordinary managed string by way of an unmanaged BSTR.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace MelmeZo.Helpers;

public static class SecurityHelpers
{
    // Helper function to convert a secure string to normal
    internal static string SecureStringToString(SecureString value)
    {
        if (value == null) return string.Empty;
        IntPtr valuePtr = IntPtr.Zero;
        try
        {
            valuePtr = Marshal.SecureStringToBSTR(value);
            return Marshal.PtrToStringBSTR(valuePtr);
        }
        finally
        {
            // Runs on success and on failure, so the unmanaged BSTR copy is released.
            Marshal.FreeBSTR(valuePtr);
        }
    }
}
