/*
 * Serializable record of a copy operation on files: a drawer DTO, a list pairing each file DTO
 * with its source directory path, a cut flag and a storage account name, all held in settable
 * properties with parameterless constructors.
 */
using System;
using System.Collections.Generic;
using CloudFileServer.Main.Service.Dto;

namespace CloudFileServer.Data
{
	[Serializable]
	public class BlobCopy
	{
        public DrawerDto Drawer { get; set; }

        public List<FileWithSourceDirPath> FileWithSourceDirPaths { get; set; }

        public bool IsCut { get; set; }

		public string StorageAccountName { get; set; }
        
        public BlobCopy()
        { }

        [Serializable]
        public class FileWithSourceDirPath
        {
            public FileDto File { get; set; }
            public string SourceDirPath { get; set; }
            public FileWithSourceDirPath()
            { }
        }
	}
}
