/*
 * Lists the names a PE image exports, and reads its machine type. ExtractFunctions maps the file
 * read-only with MapAndLoad and asks ImageDirectoryEntryToDataEx for the chosen data directory. It
 * reads an IMAGE_EXPORT_DIRECTORY there, then walks its name pointer table, turning each RVA into
 * a pointer with ImageRvaToVa. Before each read from the mapping, IsInMappedRange or
 * GetTerminatedLength checks it against a range that runs from the mapped base to the base plus
 * the file's length. GetHeaderInfo only checks that the directory exists, and GetDllMachineType
 * reads the machine field straight from the file with a FileStream, without mapping it.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;

namespace DllAnalyzer
{
    class ClassAnalyzer
    {
        /// <summary>
        /// Values of the COFF file header Machine field. GetDllMachineType casts the raw ushort to
        /// this type, so a value with no member here still comes back as its number. ALPHA64 and
        /// AXP64 share one value.
        /// </summary>
        public enum MachineType : ushort
        {
            IMAGE_FILE_MACHINE_UNKNOWN = 0x0000,
            IMAGE_FILE_MACHINE_TARGET_HOST = 0x0001, // Useful for indicating we want to interact with the host and not a WoW guest.
	        IMAGE_FILE_MACHINE_I386 = 0x014c, // Intel 386.
	        IMAGE_FILE_MACHINE_R3000 = 0x0162, // MIPS little-endian, 0x160 big-endian
	        IMAGE_FILE_MACHINE_R4000 = 0x0166, // MIPS little-endian
	        IMAGE_FILE_MACHINE_R10000 = 0x0168, // MIPS little-endian
	        IMAGE_FILE_MACHINE_WCEMIPSV2 = 0x0169, // MIPS little-endian WCE v2
	        IMAGE_FILE_MACHINE_ALPHA = 0x0184, // Alpha_AXP
	        IMAGE_FILE_MACHINE_SH3 = 0x01a2, // SH3 little-endian
	        IMAGE_FILE_MACHINE_SH3DSP = 0x01a3,
	        IMAGE_FILE_MACHINE_SH3E = 0x01a4, // SH3E little-endian
	        IMAGE_FILE_MACHINE_SH4 = 0x01a6, // SH4 little-endian
	        IMAGE_FILE_MACHINE_SH5 = 0x01a8, // SH5
	        IMAGE_FILE_MACHINE_ARM = 0x01c0, // ARM Little-Endian
	        IMAGE_FILE_MACHINE_THUMB = 0x01c2, // ARM Thumb/Thumb-2 Little-Endian
	        IMAGE_FILE_MACHINE_ARMNT = 0x01c4, // ARM Thumb-2 Little-Endian
	        IMAGE_FILE_MACHINE_AM33 = 0x01d3,
	        IMAGE_FILE_MACHINE_POWERPC = 0x01F0, // IBM PowerPC Little-Endian
	        IMAGE_FILE_MACHINE_IA64 = 0x0200, // Intel 64
	        IMAGE_FILE_MACHINE_MIPS16 = 0x0266, // MIPS
	        IMAGE_FILE_MACHINE_ALPHA64 = 0x0284, // ALPHA64
	        IMAGE_FILE_MACHINE_MIPSFPU = 0x0366, // MIPS
	        IMAGE_FILE_MACHINE_MIPSFPU16 = 0x0466, // MIPS
	        IMAGE_FILE_MACHINE_AXP64 = 0x0284, // IMAGE_FILE_MACHINE_ALPHA64
	        IMAGE_FILE_MACHINE_TRICORE = 0x0520, // Infineon
	        IMAGE_FILE_MACHINE_CEF = 0x0CEF,
	        IMAGE_FILE_MACHINE_EBC = 0x0EBC, // EFI Byte Code
	        IMAGE_FILE_MACHINE_AMD64 = 0x8664, // AMD64 (K8)
	        IMAGE_FILE_MACHINE_M32R = 0x9041, // M32R little-endian
	        IMAGE_FILE_MACHINE_ARM64 = 0xAA64, // ARM64 Little-Endian
	        IMAGE_FILE_MACHINE_POWERPCFP = 0x01f1,
	        IMAGE_FILE_MACHINE_CEE = 0xC0EE,
        };

        /// <summary>
        /// Indexes into the optional header's data directory array, passed as usExportType.
        /// ExtractFunctions parses whatever directory it gets as an export directory, so it expects
        /// EXPORT.
        /// </summary>
        public static ushort IMAGE_DIRECTORY_ENTRY_EXPORT = 0;
        public static ushort IMAGE_DIRECTORY_ENTRY_IMPORT = 1;
        public static ushort IMAGE_DIRECTORY_ENTRY_EXCEPTION = 3;
        public static ushort IMAGE_DIRECTORY_ENTRY_SECURITY = 4;
        public static ushort IMAGE_DIRECTORY_ENTRY_DEBUG = 6;

        /// <summary>
        /// Managed layout of the LOADED_IMAGE that MapAndLoad fills. Marshalling the three flags as
        /// single bytes and Links as two pointers keeps later fields such as SizeOfImage at their
        /// native offsets.
        /// </summary>
        public struct LOADED_IMAGE
        {
            public IntPtr ModuleName;
            public IntPtr hFile;
            public IntPtr MappedAddress;
            public IntPtr FileHeader; //IMAGE_NT_HEADERS
            public IntPtr LastRvaSection; //IMAGE_SECTION_HEADER
            public UInt32 NumberOfSections;
            public IntPtr Sections; //IMAGE_SECTION_HEADER
            public UInt32 Characteristics;
            [MarshalAs(UnmanagedType.U1)] public bool fSystemImage;
            [MarshalAs(UnmanagedType.U1)] public bool fDOSImage;
            [MarshalAs(UnmanagedType.U1)] public bool fReadOnly;
            public byte Version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public IntPtr[] Links; //LIST_ENTRY
            public UInt32 SizeOfImage;
        }

        public struct LOADED_IMAGE_OLD
        {
           [MarshalAs(UnmanagedType.LPStr)] public string ModuleName;
            public IntPtr hFile;
            public IntPtr MappedAddress;
            public IntPtr FileHeader; //IMAGE_NT_HEADERS
            public IntPtr LastRvaSection; //IMAGE_SECTION_HEADER
            public UInt32 NumberOfSections;
            public IntPtr Sections; //IMAGE_SECTION_HEADER
            public UInt32 Characteristics;
            public bool fSystemImage;
            public bool fDOSImage;
            [MarshalAs(UnmanagedType.Bool)] public bool fReadOnly;
            public byte Version;
            public IntPtr Links; //LIST_ENTRY
            public UInt32 SizeOfImage;
        }

        public struct IMAGE_SECTION_HEADER
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            private byte[] Name;
            public UInt64 PhysicalAddress;
            public UInt64 VirtualAddress;
            public UInt64 SizeOfRawData;
            public UInt64 PointerToRawData;
            public UInt64 PointerToRelocations;
            public UInt64 PointerToLinenumbers;
            public UInt32 NumberOfRelocations;
            public UInt32 NumberOfLinenumbers;
            public UInt64 Characteristics;
        }

        /// <summary>
        /// Read from the mapping by Marshal.PtrToStructure. NumberOfNames bounds the name walk.
        /// AddressOfNames is the RVA of a table of 32-bit name RVAs, so it must go through
        /// ImageRvaToVa before it can be dereferenced.
        /// </summary>
        public struct IMAGE_EXPORT_DIRECTORY
        {
            public UInt32 Characteristics; //ULONG
            public UInt32 TimeDateStamp;//UInt32 
            public UInt16 MajorVersion; //USHORT
            public UInt16 MinorVersion; //USHORT
            public UInt32 Name; //UInt32
            public UInt32 Base; //UInt32 
            public UInt32 NumberOfFunctions;//UInt32 
            public UInt32 NumberOfNames;//UInt32 
            public UInt32 AddressOfFunctions;// UInt32 // RVA from base of image
            public UInt32 AddressOfNames;// UInt32 // RVa from base of image
            public UInt32 AddressOfNameOrdinals; //RVA from base of image
        }

        /// <summary>
        /// DotDll true makes the loader add .dll to a name without an extension, and ReadOnly true
        /// maps the file without write access. On failure it returns false and the reason is left
        /// for GetLastError.
        /// </summary>
        [DllImport("imagehlp.dll", SetLastError = true)]
        public static extern bool MapAndLoad(string ImageName, string DllPath, out LOADED_IMAGE LoadedImage, bool DotDll, bool ReadOnly);

        [DllImport("imagehlp.dll", SetLastError = true)]
        public static extern bool UnMapAndLoad(ref LOADED_IMAGE LoadedImage);

        /// <summary>
        /// MappedAsImage false says Base is a plain file mapping rather than a loaded image, so
        /// RVAs are resolved through the section headers. size receives the directory size.
        /// </summary>
        [DllImport("imagehlp.dll", SetLastError = true)]
        public static extern IntPtr ImageDirectoryEntryToDataEx(IntPtr Base, bool MappedAsImage, UInt16 DirectoryEntry,
            out UInt64 size, out IMAGE_SECTION_HEADER FoundHeader);

        /// <summary>
        /// Turns an RVA into an address inside the mapping at Base, or returns zero when the RVA
        /// falls in no section. Passing zero for LastRvaSection means no cached section hint is
        /// used.
        /// </summary>
        [DllImport("dbghelp.dll", SetLastError = true)]
        public static extern IntPtr ImageRvaToVa(IntPtr NtHeaders, IntPtr Base, UInt32 Rva, IntPtr LastRvaSection);

        /// <summary>
        /// Fills saFunctions with the export names of sDllName in name table order and returns
        /// true, or returns false with sErrorMessage set. usExportType selects the data directory.
        /// When bSkipEmptyNames is false, empty names are kept as empty strings. saFunctions is
        /// reset to an empty array first, and every false return comes before it is filled, so each
        /// failure leaves it empty.
        /// </summary>
        public bool ExtractFunctions(string sDllName, ref string[] saFunctions, UInt16 usExportType, 
            bool bSkipEmptyNames, ref string sErrorMessage)
        {
            LOADED_IMAGE tImage = new LOADED_IMAGE();
            IMAGE_SECTION_HEADER pFoundHeader;
            IMAGE_EXPORT_DIRECTORY tExportDirectory;
            List<string> vsTemp = new List<string>();
            string sTemp;
            IntPtr pResultPointer = IntPtr.Zero;
            UInt64 size;
            int expCount = 0;
            long lMappedBase = 0;
            long lMappedEnd = 0;
       
            saFunctions = new string[0];
            try
            {
                // A null DllPath lets MapAndLoad search for the file itself. From here on the
                // image is mapped, and the later failure paths that call UnMapAndLoad release it.
                if (!MapAndLoad(sDllName, null, out tImage, true, true))
                {
                    sErrorMessage = "MapAndLoad failed";
                    return false;
                }
                else
                {
                    pResultPointer = ImageDirectoryEntryToDataEx(tImage.MappedAddress, false, usExportType, out size, out pFoundHeader);
                    if (pResultPointer == IntPtr.Zero)
                    {
                        UnMapAndLoad(ref tImage);
                        sErrorMessage = "ImageDirectoryEntryToDataEx:tImage.MappedAddress failed";
                        return false;
                    }

                    // ModuleName holds the path MapAndLoad resolved; falling back to sDllName
                    // keeps the file size lookup working when it is null. The checked range is the
                    // mapped base plus the file's length on disk. For example, a base of 0x10000
                    // and a 0x3000-byte file give the range 0x10000 up to, but not including,
                    // 0x13000.
                    string sMappedName = Marshal.PtrToStringAnsi(tImage.ModuleName) ?? sDllName;
                    lMappedBase = tImage.MappedAddress.ToInt64();
                    lMappedEnd = lMappedBase + new FileInfo(sMappedName).Length;
                }
            }
            catch (Exception)
            {
                sErrorMessage = "ImageDirectoryEntryToDataEx:tImage.MappedAddress exception";
                return false;
            }

            try
            {
                // The whole structure must fit in the range before PtrToStructure copies it. The
                // directory is 40 bytes, so a pointer at end minus 20 is refused.
                if (!IsInMappedRange(pResultPointer, Marshal.SizeOf(typeof(IMAGE_EXPORT_DIRECTORY)), lMappedBase, lMappedEnd))
                {
                    UnMapAndLoad(ref tImage);
                    sErrorMessage = "ImageDirectoryEntryToDataEx:tImage.MappedAddress failed";
                    return false;
                }
                tExportDirectory = (IMAGE_EXPORT_DIRECTORY)Marshal.PtrToStructure(pResultPointer, 
                    typeof(IMAGE_EXPORT_DIRECTORY));
                // NumberOfNames, not NumberOfFunctions, bounds the loop, because only named
                // exports have entries in the name table.
                expCount = (int)tExportDirectory.NumberOfNames;

                //RVa to Pointer
                pResultPointer = ImageRvaToVa(tImage.FileHeader, tImage.MappedAddress, tExportDirectory.AddressOfNames, IntPtr.Zero);
                if (pResultPointer == IntPtr.Zero)
                {
                    UnMapAndLoad(ref tImage);
                    sErrorMessage = "ImageRvaToVa:tExportDirectory.AddressOfNames failed";
                    return false;
                }
            }
            catch (Exception)
            {
                sErrorMessage = "ImageRvaToVa:tExportDirectory.AddressOfNames exception";
                return false;
            }

            // Name i is the string at the RVA held by entry i of the name pointer table.
            IntPtr pNameTable = pResultPointer;
            try
            {
                // Entry i sits at pNameTable plus 4 times i, since each entry is a 32-bit RVA. For
                // example, entry 3 starts 12 bytes in.
                for (int i = 0; i < expCount; i++)
                {
                    try
                    {
                        // Each entry of the name pointer table is checked before it is read.
                        pResultPointer = new IntPtr(pNameTable.ToInt64() + sizeof(Int32) * i);
                        if (!IsInMappedRange(pResultPointer, sizeof(Int32), lMappedBase, lMappedEnd))
                        {
                            UnMapAndLoad(ref tImage);
                            sErrorMessage = "ImageRvaToVa:tExportDirectory.AddressOfNames failed";
                            return false;
                        }

                        //RVa to Pointer
                        pResultPointer = ImageRvaToVa(tImage.FileHeader, tImage.MappedAddress, 
                            (UInt32)Marshal.ReadInt32(pResultPointer), IntPtr.Zero);
                        // Zero means the name's RVA lies in no section of the image.
                        if (pResultPointer == IntPtr.Zero)
                        {
                            UnMapAndLoad(ref tImage);
                            sErrorMessage = "ImageRvaToVa:(UInt32)Marshal.ReadInt32(pResultPointer) failed";
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        sErrorMessage = "ImageRvaToVa:(UInt32)Marshal.ReadInt32(pResultPointer) exception";
                        return false;
                    }

                    // The length is the distance to the first zero byte inside the range. A result
                    // of -1 means the name starts below the range or runs past its end without a
                    // terminator; the walk then stops, and the names already collected are kept
                    // and returned with true.
                    int iNameLength = GetTerminatedLength(pResultPointer, lMappedBase, lMappedEnd);
                    if (iNameLength < 0)
                    {
                        break;
                    }
                    // Passing an explicit length keeps PtrToStringAnsi from scanning beyond the
                    // bytes that were checked.
                    sTemp = Marshal.PtrToStringAnsi(pResultPointer, iNameLength);
                    if (sTemp != "")
                    {
                        vsTemp.Add(sTemp);
                    }
                    else if (bSkipEmptyNames == false)
                    {
                        vsTemp.Add(sTemp);
                    }
                }

                // The strings are already managed copies, so they stay valid after the mapping is
                // released.
                saFunctions = vsTemp.ToArray();
                UnMapAndLoad(ref tImage);
            }
            catch (Exception)
            {

            }
            return true;
        }

        /// <summary>
        /// True when the count bytes starting at p lie inside the range from start up to, but not
        /// including, end; a negative count is refused. For start 0x1000 and end 0x1100, a 4-byte
        /// read at 0x10FC passes, because it ends exactly at 0x1100, and one at 0x10FD fails.
        /// </summary>
        private static bool IsInMappedRange(IntPtr p, int count, long start, long end)
        {
            long a = p.ToInt64();
            return a >= start && count >= 0 && a + count <= end;
        }

        /// <summary>
        /// Scans forward from p one byte at a time and returns the offset of the first zero byte
        /// found before end. For example, the bytes 'A', 'B', 0 give 2. It returns -1 when p lies
        /// below start or no zero byte appears before end, and a p at or past end returns -1
        /// because the loop never runs.
        /// </summary>
        private static int GetTerminatedLength(IntPtr p, long start, long end)
        {
            long a = p.ToInt64();
            if (a < start)
            {
                return -1;
            }
            for (int n = 0; a + n < end; n++)
            {
                if (Marshal.ReadByte(p, n) == 0)
                {
                    return n;
                }
            }
            return -1;
        }

        /// <summary>
        /// Maps sDllName and reports whether the usExportType directory exists. On a true result
        /// the image stays mapped in tImage, and the caller owns it and must release it with
        /// UnMapAndLoad. If the directory is missing, the image is unmapped before false is
        /// returned.
        /// </summary>
        public bool GetHeaderInfo(string sDllName, UInt16 usExportType, ref LOADED_IMAGE tImage)
        {
            try
            {
                if (MapAndLoad(sDllName, "", out tImage, true, true))
                {
                    IMAGE_SECTION_HEADER pFoundHeader;
                    UInt64 size;
                    IntPtr pResultPointer = ImageDirectoryEntryToDataEx(tImage.MappedAddress, false, usExportType, out size, out pFoundHeader);
                    if (pResultPointer == IntPtr.Zero)
                    {
                        UnMapAndLoad(ref tImage);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads the Machine field from the file on disk. The 32-bit value at DOS header offset
        /// 0x3C is the file offset of the PE header, where the four-byte signature starts, and the
        /// 16-bit machine value follows the signature. Returns IMAGE_FILE_MACHINE_UNKNOWN when the
        /// signature differs or when opening or reading throws, for example for a file shorter than
        /// 0x40 bytes.
        /// </summary>
        public MachineType GetDllMachineType(string sDllName)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(sDllName, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);

                fs.Seek(0x3C, SeekOrigin.Begin);
                Int32 peOffset = br.ReadInt32();

                // Seek to PE header and read signature 
                fs.Seek(peOffset, SeekOrigin.Begin);

                // Read as a little-endian UInt32, the signature bytes 'P', 'E', 0, 0 give 0x4550.
                if (br.ReadUInt32() != 0x4550)
                {
                    br.Close();
                    fs.Close();
                    return MachineType.IMAGE_FILE_MACHINE_UNKNOWN;
                }

                // Read architecture
                MachineType Architecture = (MachineType)br.ReadUInt16();

                br.Close();
                fs.Close();
                return Architecture;
            }
            catch (Exception)
            {
                // fs is null only when the FileStream constructor threw, and then there is nothing
                // to close.
                if (fs != null)
                {
                    fs.Close();
                }
                return MachineType.IMAGE_FILE_MACHINE_UNKNOWN;
            }
        }

    }
}
