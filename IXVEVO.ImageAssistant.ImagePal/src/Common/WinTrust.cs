/*
 * Checks a file's embedded Authenticode signature by calling WinVerifyTrust from wintrust.dll.
 * WinTrustData and WinTrustFileInfo are classes with sequential layout that mirror the native
 * trust-data and file-info structures. WinTrustData copies a WinTrustFileInfo into unmanaged
 * memory and keeps the pointer in pFile. Each class owns one CoTaskMem block, freed by Dispose or
 * its finalizer. The request asks for no UI and no revocation checking, and only a Success result
 * counts as a valid signature.
 */
using System;
using System.Runtime.InteropServices;
namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public sealed class WinTrust
    {
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        private const string WINTRUST_ACTION_GENERIC_VERIFY_V2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WinTrustFileInfo : IDisposable
        {
            /// <summary>
            /// cbStruct carries the managed layout size so the native side knows which structure
            /// size it was given.
            /// </summary>
            private uint cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
            private IntPtr pcwszFilePath = IntPtr.Zero;
            private IntPtr hFile = IntPtr.Zero;
            private IntPtr pgKnownSubject = IntPtr.Zero;
            public WinTrustFileInfo(string filePath)
            {
                // The path is copied into unmanaged memory owned by this object; it must outlive
                // the WinVerifyTrust call.
                pcwszFilePath = Marshal.StringToCoTaskMemAuto(filePath);
            }
            ~WinTrustFileInfo()
            {
                Dispose();
            }
            public void Dispose()
            {
                // Zeroing the pointer after freeing makes a later call harmless, which matters
                // because the finalizer also calls Dispose after an explicit Dispose.
                if (pcwszFilePath != System.IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pcwszFilePath);
                pcwszFilePath = System.IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WinTrustData : IDisposable
        {
            private uint cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData));
            private IntPtr pPolicyCallbackData = IntPtr.Zero;
            private IntPtr pSIPClientData = IntPtr.Zero;
            private WinTrust.UIChoice dwUIChoice = WinTrust.UIChoice.None;
            private WinTrust.RevocationChecks fdwRevocationChecks = WinTrust.RevocationChecks.None;
            private WinTrust.UnionChoice dwUnionChoice = WinTrust.UnionChoice.File;
            private IntPtr pFile = IntPtr.Zero;
            private WinTrust.StateAction dwStateAction = WinTrust.StateAction.Ignore;
            private IntPtr hWVTStateData = IntPtr.Zero;
            private string pwszURLReference = null;
            private WinTrust.ProvFlags dwProvFlags = ProvFlags.RevocationCheckChainExcludeRoot;
            private WinTrust.UIContext dwUIContext = WinTrust.UIContext.Execute;
            public WinTrustData(string filePath, out WinTrustFileInfo fileInfo)
            {
                // Adds DisableMD2AndMD4 on OS version 6.2 or later, and on 6.1 when a service pack
                // string is present. Version 6.1 with no service pack keeps only
                // RevocationCheckChainExcludeRoot.
                if ((Environment.OSVersion.Version.Major > 6) || ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor > 1)) || ((Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor == 1) && (!string.IsNullOrEmpty(Environment.OSVersion.ServicePack))))
                {
                    dwProvFlags = dwProvFlags | ProvFlags.DisableMD2AndMD4;
                }


                fileInfo = new WinTrustFileInfo(filePath);

                pFile = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                // fDeleteOld is false because the block was just allocated and holds nothing to
                // release. The copy keeps the same path pointer, so fileInfo must stay undisposed
                // until verification is done.
                Marshal.StructureToPtr(fileInfo, pFile, false);
            }
            ~WinTrustData()
            {
                Dispose();
            }
            /// <summary>
            /// Frees only the unmanaged copy; the path string belongs to the WinTrustFileInfo
            /// handed out through the constructor.
            /// </summary>
            public void Dispose()
            {
                if (pFile != System.IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pFile);
                pFile = System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// These enums and the result codes mirror the native WinTrust constants, so their numeric
        /// values must not change.
        /// </summary>
        private enum UIChoice : uint
        {
            All = 1,
            None = 2,
            NoBad = 3,
            NoGood = 4
        }

        [Flags]
        private enum ProvFlags : uint
        {
            UseIe4TrustFlag = 1,
            NoIe4ChainFlag = 2,
            NoPolicyUsageFlag = 4,
            RevocationCheckNone = 16,
            RevocationCheckEndCert = 32,
            RevocationCheckChain = 64,
            RevocationCheckChainExcludeRoot = 128,
            SaferFlag = 256,
            HashOnlyFlag = 512,
            UseDefaultOsverCheck = 1024,
            LifetimeSigningFlag = 2048,
            CacheOnlyUrlRetrieval = 4096,
            DisableMD2AndMD4 = 8192,
            MOTW = 16384,
        }
        private enum RevocationChecks : uint
        {
            None = 0,
            WholeChain = 1
        }

        private enum StateAction : uint
        {
            Ignore = 0,
            Verify = 1,
            Close = 2,
            AutoCache = 3,
            AutoCacheFlush = 4
        }
        private enum UnionChoice : uint
        {
            File = 1,
            Catalog = 2,
            Blob = 3,
            Signer = 4,
            Certificate = 5
        }

        private enum UIContext : uint
        {
            Execute = 0,
            Install = 1
        }

        private enum WinVerifyTrustResult : uint
        {
            Success = (0),
            ProviderUnknown = (0x800B0001),
            ActionUnknown = (0x800B0002),
            SubjectFormUnknown = (0x800B0003),
            SubjectNotTrusted = (0x800B0004),
            FileNotSigned = (0x800B0100),
            SubjectExplicitlyDistrusted = (0x800B0111),
            SignatureOrFileCorrupt = (0x80096010),
            SubjectCertExpired = (0x800B0101),
            SubjectCertificateRevoked = (0x800B010C),
            UntrustedRoot = (0x800B0109),
        }

        /// <summary>
        /// The Guid is marshalled as a pointer to the action ID, and the WinTrustData class
        /// instance is passed as a pointer to its marshalled layout.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern WinVerifyTrustResult WinVerifyTrust([In] IntPtr hwnd, [In][MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, [In] WinTrustData pWVTData);


        /// <summary>
        /// Returns true when the SkipPublisherCheck setting is on; otherwise true only when
        /// WinVerifyTrust reports Success, and false for any other code.
        /// </summary>
        public static bool VerifyEmbeddedSignature(string fileName)
        {
            WinTrustFileInfo wintrustFileInfo = null;

            WinTrustData wintrustData = new WinTrustData(fileName, out wintrustFileInfo);
            if (IXVEVO.ImageAssistant.ImagePal.Properties.Settings.Default.SkipPublisherCheck) {
                return true;
            }
            try
            {
                Guid wintrust_action_generic_verify_v2 = new Guid(WINTRUST_ACTION_GENERIC_VERIFY_V2);
                // The -1 window handle asks WinVerifyTrust for no interactive UI, which matches
                // UIChoice.None in the data.
                WinVerifyTrustResult result = WinVerifyTrust(INVALID_HANDLE_VALUE, wintrust_action_generic_verify_v2, wintrustData);
                return result == WinVerifyTrustResult.Success;
            }
            finally
            {
                // Both objects are disposed only after the native call, because the data structure
                // still points at the file-info copy and the path.
                wintrustFileInfo?.Dispose();
                wintrustData?.Dispose();
            }
        }
    }
}
