/*
 * Declares P/Invoke entry points into Windows CNG (ncrypt.dll) for opening a key storage provider,
 * importing a key and encrypting with it. SafeHandle wrappers free the provider and key handles
 * through NCryptFreeObject. Callers open a provider into a NativeHandle, import a key into a
 * NativeContext and encrypt with that context. Each returned status goes to ThrowIfFailed, which
 * treats any nonzero value as failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NativeMethods
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out NativeHandle phProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(NativeHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out NativeContext phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(NativeContext hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    public struct NativeHeader
    {
        public uint Version;
        public int Length;
        public int Flags;
        public int Count;
        public int Size;
        public int Offset;
    };

    [SecurityCritical]
    public sealed class NativeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NativeHandle() : base(true) { }
        /// <summary>
        /// Only zero is treated as invalid, so a handle value of -1 counts as live and reaches
        /// ReleaseHandle.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release counts as successful only when the free call returns status 0.
            return NativeMethods.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class NativeContext : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NativeContext() : base(true) { }
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NativeMethods.NCryptFreeObject(handle) == 0;
        }
    }

    public static void ThrowIfFailed(uint status)
    {
        if (status != 0)
        {
            uint s = status;
            // The message is the status in decimal, for example status 0x80000000 gives
            // "2147483648".
            throw new InvalidOperationException(s.ToString());
        }
    }
}
