/*
 * Stand-in for Windows' imagehlp.dll and dbghelp.dll, for running DllAnalyzer on Linux under
 * Mono: the four functions that ClassAnalyzer calls (MapAndLoad, UnMapAndLoad,
 * ImageDirectoryEntryToDataEx, ImageRvaToVa), working on the PE file mapped read-only.
 * The build compiles it into libimagehlp.so and libdbghelp.so beside DllAnalyzer.exe.
 * Every read of a header stays inside the mapped file.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/mman.h>
#include <sys/stat.h>

/* Windows' LOADED_IMAGE layout, which ClassAnalyzer.LOADED_IMAGE declares (88 bytes on 64-bit). */
typedef struct {
	char *ModuleName;
	void *hFile;
	unsigned char *MappedAddress;
	unsigned char *FileHeader;
	unsigned char *LastRvaSection;
	uint32_t NumberOfSections;
	unsigned char *Sections;
	uint32_t Characteristics;
	unsigned char fSystemImage;
	unsigned char fDOSImage;
	unsigned char fReadOnly;
	unsigned char Version;
	void *Links[2];
	uint32_t SizeOfImage;
} LOADED_IMAGE;

/* Each file is mapped just behind one read-only page that holds MAPPING_MAGIC and the file's
 * size, so that both copies of this library (libimagehlp.so, libdbghelp.so) know where it ends. */
#define MAPPING_MAGIC 0x50414D5F504C4849ULL

static uint16_t Read16(const unsigned char *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t Read32(const unsigned char *p) { return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24; }

static size_t MappedSize(const unsigned char *pBase)
{
	const uint64_t *pHeader;
	if (pBase == NULL)
		return 0;
	pHeader = (const uint64_t *)(pBase - sysconf(_SC_PAGESIZE));
	return pHeader[0] == MAPPING_MAGIC ? (size_t)pHeader[1] : 0;
}

/* The NT headers of a mapped file of nSize bytes, with the section table inside the file; else NULL. */
static unsigned char *NtHeaders(unsigned char *pBase, size_t nSize)
{
	if (nSize < 0x40 || pBase[0] != 'M' || pBase[1] != 'Z')
		return NULL;
	uint64_t nNt = Read32(pBase + 0x3C);
	if (nNt + 24 > nSize || memcmp(pBase + nNt, "PE\0\0", 4) != 0)
		return NULL;
	unsigned char *pNt = pBase + nNt;
	if (nNt + 24 + Read16(pNt + 20) + 40 * (uint64_t)Read16(pNt + 6) > nSize)
		return NULL;
	return pNt;
}

/* The address in the mapped file of an RVA, through the section that holds it; else NULL. */
static unsigned char *RvaToAddress(unsigned char *pBase, size_t nSize, unsigned char *pNt, uint32_t uRva, void **ppSection)
{
	unsigned char *pSection = pNt + 24 + Read16(pNt + 20);
	for (int i = 0; i < Read16(pNt + 6); i++, pSection += 40)
	{
		uint32_t uAddress = Read32(pSection + 12);
		uint32_t uRawSize = Read32(pSection + 16);
		uint64_t nOffset = (uint64_t)Read32(pSection + 20) + (uRva - uAddress);
		if (uRva >= uAddress && uRva - uAddress < uRawSize && nOffset < nSize)
		{
			if (ppSection != NULL)
				*ppSection = pSection;
			return pBase + nOffset;
		}
	}
	return NULL;
}

int MapAndLoad(const char *ImageName, const char *DllPath, LOADED_IMAGE *LoadedImage, int DotDll, int ReadOnly)
{
	struct stat tStat;
	size_t nPage = (size_t)sysconf(_SC_PAGESIZE);
	(void)DllPath; (void)DotDll;
	memset(LoadedImage, 0, sizeof(LOADED_IMAGE));
	int iFile = ImageName != NULL ? open(ImageName, O_RDONLY) : -1;
	if (iFile < 0)
		return 0;
	if (fstat(iFile, &tStat) != 0 || tStat.st_size < 0x40)
	{
		close(iFile);
		return 0;
	}
	size_t nSize = (size_t)tStat.st_size;
	unsigned char *pBlock = mmap(NULL, nPage + nSize, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
	unsigned char *pBase = pBlock != MAP_FAILED ? mmap(pBlock + nPage, nSize, PROT_READ, MAP_PRIVATE | MAP_FIXED, iFile, 0) : MAP_FAILED;
	close(iFile);
	if (pBase == MAP_FAILED)
	{
		if (pBlock != MAP_FAILED)
			munmap(pBlock, nPage + nSize);
		return 0;
	}
	((uint64_t *)pBlock)[0] = MAPPING_MAGIC;
	((uint64_t *)pBlock)[1] = nSize;
	mprotect(pBlock, nPage, PROT_READ);
	unsigned char *pNt = NtHeaders(pBase, nSize);
	if (pNt == NULL)
	{
		munmap(pBlock, nPage + nSize);
		return 0;
	}

	LoadedImage->ModuleName = strdup(ImageName);
	LoadedImage->MappedAddress = pBase;
	LoadedImage->FileHeader = pNt;
	LoadedImage->NumberOfSections = Read16(pNt + 6);
	LoadedImage->Sections = pNt + 24 + Read16(pNt + 20);
	LoadedImage->LastRvaSection = LoadedImage->Sections;
	LoadedImage->Characteristics = Read16(pNt + 22);
	LoadedImage->fReadOnly = ReadOnly != 0;
	if (Read16(pNt + 20) >= 60)
		LoadedImage->SizeOfImage = Read32(pNt + 24 + 56);
	return 1;
}

int UnMapAndLoad(LOADED_IMAGE *LoadedImage)
{
	size_t nPage = (size_t)sysconf(_SC_PAGESIZE);
	size_t nSize = MappedSize(LoadedImage->MappedAddress);
	if (nSize == 0)
		return 0;
	munmap(LoadedImage->MappedAddress - nPage, nPage + nSize);
	free(LoadedImage->ModuleName);
	return 1;
}

void *ImageDirectoryEntryToDataEx(void *Base, int MappedAsImage, uint16_t DirectoryEntry, uint64_t *Size, void **FoundHeader)
{
	(void)MappedAsImage;
	if (Size != NULL)
		*Size = 0;
	if (FoundHeader != NULL)
		*FoundHeader = NULL;
	size_t nSize = MappedSize(Base);
	unsigned char *pNt = nSize != 0 ? NtHeaders(Base, nSize) : NULL;
	if (pNt == NULL)
		return NULL;
	/* PE32 (0x10b) and PE32+ (0x20b) keep NumberOfRvaAndSizes and the directories at other offsets. */
	unsigned char *pOptional = pNt + 24;
	uint16_t usOptionalSize = Read16(pNt + 20);
	uint32_t uCountOffset = usOptionalSize >= 2 && Read16(pOptional) == 0x20b ? 108 : 92;
	if (usOptionalSize < uCountOffset + 4 || DirectoryEntry >= Read32(pOptional + uCountOffset)
		|| uCountOffset + 4 + 8 * (uint32_t)(DirectoryEntry + 1) > usOptionalSize)
		return NULL;
	unsigned char *pDirectory = pOptional + uCountOffset + 4 + 8 * DirectoryEntry;
	if (Read32(pDirectory) == 0 || Read32(pDirectory + 4) == 0)
		return NULL;
	unsigned char *pData = RvaToAddress(Base, nSize, pNt, Read32(pDirectory), FoundHeader);
	if (pData != NULL && Size != NULL)
		*Size = Read32(pDirectory + 4);
	return pData;
}

void *ImageRvaToVa(void *pNtHeaders, void *Base, uint32_t Rva, void *LastRvaSection)
{
	(void)LastRvaSection;
	size_t nSize = MappedSize(Base);
	if (nSize == 0 || NtHeaders(Base, nSize) != pNtHeaders)
		return NULL;
	return RvaToAddress(Base, nSize, pNtHeaders, Rva, NULL);
}
